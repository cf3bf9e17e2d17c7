namespace BraleNix.Utilities
{
}
