/*
 * Turns a menu entry into a cycling choice. Each selection advances SelectedIndex, wrapping to
 * zero past the last option. It then rebuilds the shown text as header, colon and current option,
 * and only after that raises the base Selected event, so handlers already see the new value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace ScreenManagement
{
    public class MenuOptionEntry : MenuEntry
    {
        public readonly string TextHeader;
        public readonly string[] Options;
        private int selectedIndex;
        public int SelectedIndex { get { return selectedIndex; } private set { selectedIndex = value; } }

        public MenuOptionEntry(string textHeader, string[] options) : this(textHeader, options, null) { }
        public MenuOptionEntry(string textHeader, string[] options, string selectedOption) : base("")
        {
            TextHeader = textHeader;
            // The options are copied into a new array, so later changes to the caller's array do
            // not alter this entry.
            Options = new string[options.Length];
            for (int i = 0; i < Options.Length; i++)
            {
                if (options[i] == null) throw new ArgumentNullException("The options array must not contain null string values");
                
                Options[i] = options[i];
                // If selectedOption matches nothing or is null, the index stays 0; with duplicate
                // options the last match wins.
                if (Options[i] == selectedOption)
                    SelectedIndex = i;
            }
            Text = BuildTextString();
        }

        protected internal override void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (++SelectedIndex >= Options.Length)
                SelectedIndex = 0;
            Text = BuildTextString();
            base.OnSelectEntry(playerIndex);
        }

        protected virtual string BuildTextString()
        {
            return TextHeader + ": " + Options[SelectedIndex]; 
        }
    }
}
