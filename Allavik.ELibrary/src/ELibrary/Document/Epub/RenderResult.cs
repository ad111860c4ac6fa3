/*
 * Render outcome codes; zero means success and the other values name failure kinds.
 */
namespace Allavik.ELibrary.Document.Epub
{
	using System.Diagnostics.CodeAnalysis;

	public enum RenderResult
	{
		RenderOK = 0,
		FileNotVaild = 1,
		RenderFail = 2,
		IndexLoadFail = 3
	}
}
