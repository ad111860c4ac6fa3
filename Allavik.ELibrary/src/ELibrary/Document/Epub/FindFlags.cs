/*
 * Combinable search options; each member is its own bit, and None means no option.
 */
namespace Allavik.ELibrary.Document.Epub
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	[Flags()]
	public enum FindFlags
	{
		None = 0,
		MatchCase = 1,
		FindInReverse = 2,
		MatchDiacritics = 8,
		MatchKashida = 16,
		FindWholeWordsOnly = 4,
		MatchAlefHamza = 32
	}
}
