using System;
using System.Collections.Generic;
using Allavik.Collections;

namespace Allavik.ELibrary.Document.Epub
{
	/// <summary>
	/// One entry of an ePub book's table of contents (NCX). Nesting comes from Component's parent
	/// and child links.
	/// </summary>
	public sealed class EpubDocumentContentItem : Component<EpubDocumentContentItem>
	{
		private EpubDocument document;
		private int pageNumber;
		private string header;

		/// <summary>
		/// Builds the tree from the flat index list in NCX order. The NCX depth is 1-based; each
		/// entry goes under the nearest preceding entry that is one level shallower.
		/// </summary>
		internal static IEnumerable<EpubDocumentContentItem> GetContentItems(EpubDocument document, IEnumerable<CustomIndex> indexes)
		{
			var roots = new List<EpubDocumentContentItem>();
			var before = default(EpubDocumentContentItem);

			foreach (var index in indexes)
			{
				int depth = before == null ? 0 : Math.Max(0, Math.Min(before.Depth + 1, index.Depth - 1));
				var antecedent = before;

				while ((antecedent != null ? antecedent.Depth + 1 : 0) != depth)
				{
					antecedent = antecedent.Parent;
				}

				before = new EpubDocumentContentItem(document, index.PageNumber, index.Title);

				if (antecedent == null)
				{
					roots.Add(before);
				}
				else
				{
					antecedent.Items.Add(before);
				}
			}

			return roots.AsReadOnly();
		}

		private EpubDocumentContentItem(EpubDocument document, int pageNumber, string header)
		{
			this.document = document;
			this.pageNumber = pageNumber;
			this.header = header;
		}

		public EpubDocument Document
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

		public IList<EpubDocumentContentItem> Items
		{
			get { return Components; }
		}

		internal int Depth
		{
			get { return IsRoot ? 0 : Parent.Depth + 1; }
		}
	}
}
