/*
 * Builds a read-only table-of-contents tree for a PdfDocument from the native viewer's flat
 * contents list: FetchContentsSource lazily splits it into header, depth and page triples, and
 * GetContentItems clamps each depth and attaches each entry under the nearest earlier entry one
 * level up, or as a root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Allavik.Collections;

#pragma warning disable 0169

namespace Allavik.ELibrary.Document.Pdf
{
	public sealed class PdfDocumentContentItem : Component<PdfDocumentContentItem>
	{
		private PdfDocument document;
		private int pageNumber;
		private string header;

		internal static IEnumerable<PdfDocumentContentItem> GetContentItems(PdfDocument document)
		{
			if (document == null)
				throw Error.ArgumentNull("document");

			var roots = new List<PdfDocumentContentItem>();
			var first = true;
			var before = default(PdfDocumentContentItem);

			foreach (var source in FetchContentsSource(document))
			{
				var item = source;

				// The first depth becomes 0, and later ones are clamped to 0..before.Depth + 1, so
				// depths 0, 3, 1 become 0, 1, 1.
				item.Depth = first ? 0 : Math.Max(0, Math.Min(before.Depth + 1, item.Depth));

				var antecedent = before;

				// Climbs from the previous item to the one a level up, with null counting as level
				// -1 so that depth 0 becomes a root; the third entry above skips the second and
				// lands under the first. This relies on Items.Add setting Parent.
				while ((antecedent != null ? antecedent.Depth + 1 : 0) != item.Depth)
				{
					antecedent = antecedent.Parent;
				}

				before = new PdfDocumentContentItem(document, item.PageNumber, item.Header);

				if (antecedent == null)
				{
					roots.Add(before);
				}
				else
				{
					antecedent.Items.Add(before);
				}

				first = false;
			}

			return roots.AsReadOnly();
		}

		private static IEnumerable<PdfDocumentContentSource> FetchContentsSource(PdfDocument document)
		{
			const char Delimiter = (char)8;

			// A null result stays null and ends the sequence empty; Trim keeps outer delimiters
			// from adding empty fields.
			var contents = EZPDFBookS20.EZPDF_GetContentsW(document.Viewer.Handle, new string(Delimiter, 1))?.Trim(Delimiter);

			if (String.IsNullOrWhiteSpace(contents))
				yield break;

			var source = contents.Split(Delimiter);

			// Each entry needs three fields (header, depth, page), and a non-numeric depth or page
			// throws from Int32.Parse.
			if (source.Length % 3 != 0)
				throw Error.InvalidOperation();

			for (int i = 0; i < source.Length / 3; i++)
			{
				var header		= source[i * 3 + 0];
				var depth		= Int32.Parse(source[i * 3 + 1]);
				var pageNumber	= Int32.Parse(source[i * 3 + 2]);

				yield return new PdfDocumentContentSource { Header = header, Depth = depth, PageNumber = pageNumber };
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PdfDocumentContentItem()
		{
			if (!Allavik.Pattern.Mvvm.ViewModel.IsInDesignMode)
				throw Error.InvalidOperation();

			this.document	= null;
			this.pageNumber	= 0;
			this.header		= String.Empty;
		}

		private PdfDocumentContentItem(PdfDocument document, int pageNumber, string header)
		{
			this.document	= document;
			this.pageNumber	= pageNumber;
			this.header		= header;
		}

		public PdfDocument Document
		{
			get { return document; }
		}

		public int PageNumber
		{
			get { return pageNumber; }
		}

		public string Header
		{
			get { return header; }
		}

		public IList<PdfDocumentContentItem> Items
		{
			get { return Components; }
		}

		internal int Depth
		{
			// Walks up the Parent chain on every read.
			get { return IsRoot ? 0 : Parent.Depth + 1; }
		}
	}
}
