namespace EvteTix.Utilities
{
}
