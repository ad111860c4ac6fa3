/*
 * PDF fit choices: page, width or height, with zero left as undefined.
 */
namespace Allavik.ELibrary.Document.Pdf
{
	using System.Diagnostics.CodeAnalysis;

	public enum FitMode
	{
		Undefined = 0,
		Page = 1,
		Width = 2,
		Height = 3,
	}
}
