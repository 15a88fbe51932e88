/*
 * Keeps a ListView's selected items drawn white on the system highlight colour whether or not it
 * has focus, by colouring the items themselves. Losing focus records each selected item's colours
 * in savedColors, once per item, and paints it. Gaining focus restores every recorded item and
 * repaints the current selection. A selection change runs both steps in that order, so newly
 * selected items are recorded before any restore.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
namespace syteria
{
	public class ListViewEx : ListView
	{
		private class SavedItemColors
		{
			public Color OriginalForeColor;

			public Color OriginalBackColor;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public SavedItemColors()
			{
			}
		}

		private Dictionary<ListViewItem, SavedItemColors> savedColors;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ListViewEx()
		{
			savedColors = new Dictionary<ListViewItem, SavedItemColors>();
			this.GotFocus += new EventHandler(OnGotFocusHandler);
			this.LostFocus += new EventHandler(OnLostFocusHandler);
			HideSelection = true;
			ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(OnItemSelectionChangedHandler);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnLostFocusHandler(object o, EventArgs ai)
		{
			HideSelection = true;
			foreach (ListViewItem item in base.SelectedItems)
			{
				SavedItemColors colors = null;
				// An item already recorded keeps its first colours, so its highlight colours are
				// never stored as its originals.
				if (!savedColors.ContainsKey(item))
				{
					SavedItemColors obj = new SavedItemColors
					{
						OriginalForeColor = item.ForeColor,
						OriginalBackColor = item.BackColor
					};
					colors = obj;
					savedColors.Add(item, colors);
				}
				item.ForeColor = Color.White;
				item.BackColor = SystemColors.Highlight;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnGotFocusHandler(object o, EventArgs ai)
		{
			// Restoring every recorded item clears the highlight from deselected items; the next
			// loop repaints those still selected.
			foreach (KeyValuePair<ListViewItem, SavedItemColors> item2 in savedColors)
			{
				ListViewItem key = item2.Key;
				SavedItemColors value = item2.Value;
				key.ForeColor = value.OriginalForeColor;
				key.BackColor = value.OriginalBackColor;
			}
			foreach (ListViewItem selectedItem in base.SelectedItems)
			{
				selectedItem.ForeColor = Color.White;
				selectedItem.BackColor = SystemColors.Highlight;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnItemSelectionChangedHandler(object o, ListViewItemSelectionChangedEventArgs ai)
		{
			OnLostFocusHandler(null, null);
			OnGotFocusHandler(null, null);
		}
	}
}
