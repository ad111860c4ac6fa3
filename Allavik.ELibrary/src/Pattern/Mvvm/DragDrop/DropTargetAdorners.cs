/*
 * Exposes the two drop-target adorner types, highlight and insertion, as Type values so one can be
 * picked by property.
 */
namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System;

    public class DropTargetAdorners
    {
        public static Type Highlight
        {
            get
            {
                return typeof(DropTargetHighlightAdorner);
            }
        }

        public static Type Insert
        {
            get
            {
                return typeof(DropTargetInsertionAdorner);
            }
        }
    }
}
