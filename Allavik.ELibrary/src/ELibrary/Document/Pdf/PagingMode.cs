/*
 * PDF paging choices whose values, one and two, match Single and Double.
 */
namespace Allavik.ELibrary.Document.Pdf
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	public enum PagingMode
	{
		Single = 1,
		Double = 2
	}
}
