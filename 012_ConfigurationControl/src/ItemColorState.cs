/// <summary>
/// The colour of a calendar cell from its entries: none yet, all without comment (good), all with
/// comment (bad), or a mix.
/// </summary>
internal enum ItemColorState
{
	Init,
	Good,
	Bad,
	BadAndGood
}
