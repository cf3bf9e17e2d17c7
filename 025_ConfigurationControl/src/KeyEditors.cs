// The item pickers the configuration editor registers for relays, readers, profiles, polls, modules, channels and
// options (ConfigServiceExtra's editor map). Their own classes are not in the tree; each is an AlarmKeyEditor and so
// offers its numbered range, the default one as no settings hook of theirs is known.

internal sealed class RelayKeyEditor : AlarmKeyEditor
{
}

internal sealed class ReaderKeyEditor : AlarmKeyEditor
{
}

internal sealed class ProfileKeyEditor : AlarmKeyEditor
{
}

internal sealed class PollKeyEditor : AlarmKeyEditor
{
}

internal sealed class ModuleKeyEditor : AlarmKeyEditor
{
}

internal sealed class ChannelKeyEditor : AlarmKeyEditor
{
}

internal sealed class OptionKeyEditor : AlarmKeyEditor
{
}
