using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace syteria.Tests
{
    /// <summary>The public helpers that no screen calls: MText text, ListViewEx and AxObject.</summary>
    public class HelperTests
    {
        [Theory]
        [InlineData("{abc}def{g{h}i}", "abcdefghi")]                       // groups in braces
        [InlineData(@"a\{b\}c\\d", @"a{b}c\d")]                            // escaped characters
        [InlineData(@"\U+4E2D", "U+4E2D")]                                 // \U codes pass through
        [InlineData(@"x\S1/2;y", "x{1/2}y")]                               // stacking ends at ';'
        [InlineData(@"x\S", "x{}")]                                        // stacking at the end
        [InlineData(@"{\C1;red} \H2.5x;big \fArial|b1;bold\Q15;", "red big bold")] // format codes end at ';'
        public void MTextContentsFollowTheCodesRules(string contents, string text)
        {
            // GetMTextContents2 is called as an extension on the raw contents; a stacked fraction
            // comes out wrapped in braces, even when nothing follows \S.
            Assert.Equal(text, contents.GetMTextContents2());
        }

        /// <summary>
        /// Raises the focus handlers directly, so the test does not depend on which control really
        /// holds keyboard focus.
        /// </summary>
        class Probe : ListViewEx
        {
            public void Leave() { OnLostFocus(EventArgs.Empty); }
            public void Enter() { OnGotFocus(EventArgs.Empty); }
        }

        [Fact]
        public void ListViewExPaintsTheSelectionWhileUnfocusedAndRestoresRowColours()
        {
            Ui.Run(() =>
            {
                using (Form form = new Form())
                {
                    Probe list = new Probe { View = View.Details };
                    list.Columns.Add("name");
                    form.Controls.Add(list);
                    form.Show();
                    // Row a is red and selected, b is selected with the default colour, and c
                    // stays unselected; all three are added after the form is shown.
                    ListViewItem[] rows = { list.Items.Add("a"), list.Items.Add("b"), list.Items.Add("c") };
                    rows[0].ForeColor = Color.Red;
                    rows[0].Selected = true;
                    rows[1].Selected = true;
                    list.Leave();
                    // While unfocused, both selected rows are drawn white on the highlight colour
                    // whatever their own text colour, and the unselected row keeps the list's
                    // colour.
                    Assert.Equal(new[] { Color.White, Color.White, list.ForeColor }, rows.Select(r => r.ForeColor));
                    Assert.Equal(SystemColors.Highlight, rows[1].BackColor);

                    // Deselecting while still unfocused gives row a back its red text and the
                    // list's background, so each row's own colour is remembered across the
                    // override.
                    rows[0].Selected = false;
                    Assert.Equal(Color.Red, rows[0].ForeColor);
                    Assert.Equal(list.BackColor, rows[0].BackColor);
                    // Regaining focus gives row a its red back and leaves the still-selected row b
                    // white.
                    list.Enter();
                    Assert.Equal(new[] { Color.Red, Color.White }, rows.Take(2).Select(r => r.ForeColor));
                }
            });
        }

        /// <summary>A COM-style collection: Count and Item(i); the second item fails.</summary>
        public class Sheets
        {
            public int Count { get { return 3; } }
            /// <summary>
            /// Index 1 throws, so enumerating the wrapper has to survive a failing Item call.
            /// </summary>
            public string Item(int index)
            {
                if (index == 1) throw new InvalidOperationException();
                return "S" + index;
            }
        }

        [Fact]
        public void AxObjectCallsMembersByNameAndGivesNullWhenACallFails()
        {
            using (Cad cad = new Cad())
            {
                // Each GetProperty returns a new wrapper whose Value is the raw result, here the
                // active document's full path.
                AxObject document = AxObject.AcadApplication.GetProperty("ActiveDocument");
                Assert.Equal(cad.DrawingPath, document.GetProperty("FullName").Value);
                AxObject layout = document.GetProperty("ActiveLayout");
                // Once the PDF device is set, the layout's canonical media names include the
                // full-bleed A3 size.
                layout.SetProperty("ConfigName", "DWG To PDF.pc3");
                Assert.Contains("ISO_full_bleed_A3_(420.00_x_297.00_MM)", (string[])layout.Invoke("GetCanonicalMediaNames").Value);
                // Setting a property that does not exist throws nothing, and reading it or
                // invoking an unknown method gives null instead of an exception.
                layout.SetProperty("NoSuchProperty", 1);
                Assert.Null(layout.GetProperty("NoSuchProperty"));
                Assert.Null(layout.Invoke("NoSuchMethod"));

                // A plain object also works: Count and Item(i) make it enumerable, and the item
                // whose call fails comes out as null in its place, so S2 still follows.
                AxObject sheets = new AxObject(new Sheets());
                Assert.Equal(new object[] { "S0", null, "S2" }, sheets.Select(s => s?.Value));
                var seen = new System.Collections.Generic.List<object>();
                // ForEach walks the same items and also passes null for the failed one.
                sheets.ForEach(s => seen.Add(s?.Value));
                Assert.Equal(new object[] { "S0", null, "S2" }, seen);
            }
        }
    }
}
