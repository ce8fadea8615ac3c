/*
 * Drives the rankings dialog, with one score table per difficulty shown ten rows per page. Open
 * picks a table and focuses the page holding the local player's gamertag. _FillVars then clamps
 * the page, pulls entries from the top score container and writes them into numbered dialog
 * variables. UICallback turns dialog messages into focus toggles, paging, table switches with
 * wraparound, or a return to the main menu. LoadContent must run first, because it loads the
 * dialog and clones the first row's items into rows 2 to 10.
 */
using velralix;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace valdaria
{
    public class Rankings : IRankings
    {
        fgMenuDialog   _dialog;
        /// <summary>
        /// Row buffer for one page, filled by the top score container; null slots become blank
        /// rows.
        /// </summary>
        TopScoreEntry[]   _entries = new TopScoreEntry[NB_LINES_ON_SCREEN];
        

        int            _table_id;                                    // current displayed rankings.
        int            _page_id;

        private const int NB_LINES_ON_SCREEN = 10;
        /// <summary>
        /// Vertical gap between cloned rows in DuplicateLines.
        /// </summary>
        private const int LINE_HEIGHT        = 34;

        /// <summary>
        /// The order matters: focus sets _page_id, the rows are hidden, filling writes them and
        /// shows them again, and only then does the dialog open with UICallback as its message
        /// handler.
        /// </summary>
        public             void Open(int table_id)
        {
            _table_id = table_id;

            _SetFocus(EFocus.ME);
            _HideLines(true);
            _FillVars();

            _dialog.Open(UICallback);
        }

        public override string GetTableTitle(int table_id)
        {
            return "§CY" + SessionSave.GetDifficultyName((Difficulty)table_id) + "§";
        }
        public            override int    GetNbTables()             { return (int)Difficulty.NB_DIF; }

        private void _FillVars()
        {
            // Clamps the page to 0 through the last page, so a pageup below 0 or a pagedown past
            // the end lands on the nearest valid page.
            if (_page_id < 0)
            {
                _page_id = 0;
            }
            int max_page_id = Game1.Get.TopScoreListContainer.getLastPageFromFullList(_table_id, NB_LINES_ON_SCREEN);

            if (_page_id > max_page_id)
            {
                _page_id = max_page_id;
            }

            Game1.Get.TopScoreListContainer.fillPageFromFullList(_table_id, _page_id, _entries);

            _dialog.SetVariable("m_Rankings", GetTableTitle(_table_id));

            // Dialog variables are 1-based (m_pos1 to m_pos10) while _entries is 0-based.
            for (int i = 1; i <= NB_LINES_ON_SCREEN; ++i)
            {
                TopScoreEntry entry = _entries[i - 1];

                // Rows whose gamertag equals the first local player's name get the mark prefix in
                // all four columns; empty slots get a single space.
                String mark = (entry == null ? "" :
                               (entry.Gamertag == fgPlayers.PlayersList[0].Name ? "§CX" : ""));

                String prefix = "m_";
                _dialog.SetVariable(prefix + "pos"   + i, entry != null ? mark + entry.RankAtLastPageFill.ToString() : " ");
                _dialog.SetVariable(prefix + "name"  + i, entry != null ? mark + entry.Gamertag : " ");
                // Scores are grouped by thousands, so 12345 becomes 12,345 under a culture that
                // uses comma separators.
                _dialog.SetVariable(prefix + "score" + i, entry != null ? mark + entry.Score.ToString("#,##0") : " ");
                _dialog.SetVariable(prefix + "level" + i, entry != null ? mark + entry.Level.ToString() : " ");
            }

            _dialog.GenerateTexts();

            _HideLines(false);
        }

        EFocus        _focus;                                    // what they focus on ?         

        public enum EFocus
        {
            ME,
            FIRST,
        }

        /// <summary>
        /// Also sets the toggle label to the string for the other choice, creating the m_Focus
        /// variable on first use.
        /// </summary>
        void _SetFocus(EFocus foc)
        {
            _focus = foc;

            if (_dialog.FindVariable("m_Focus") == null)
            {
                _dialog.SetVariable("m_Focus", " ");
            }
            _dialog.FindVariable("m_Focus").Value = fgGame.Get.GetString(_focus == EFocus.ME ? "FocusOnFirst" : "FocusOnMe");
            _dialog.GenerateSingleText("m_Focus");

            // FIRST jumps to page 0. ME asks the container for the page holding the player's
            // gamertag, and that call also fills _entries.
            if (_focus == EFocus.FIRST)
            {
                _page_id = 0;
            }
            else
            {
                _page_id = Game1.Get.TopScoreListContainer.fillPageThatContainsGamertagFromFullList(_table_id, _entries, fgPlayers.PlayersList[0].Name);
            }
           
        }

        /// <summary>
        /// Row item id stems; the row number is appended, as in m_score3.
        /// </summary>
        static String[] names_to_dupe = {"m_pos", "m_name", "m_score", "m_level"};

        /// <summary>
        /// Returns true for a handled message and false otherwise; sender is not read, so callers
        /// may pass null.
        /// </summary>
        public bool UICallback(fgMenuDialog sender, String message)
        {
            switch (message)
            {
                case "focus": _SetFocus(_focus == EFocus.FIRST ? EFocus.ME : EFocus.FIRST); _FillVars(); return true;
                case "pageup":
                    _page_id--;
                    _FillVars(); return true;
                case "pagedown":
                    _page_id++;
                    _FillVars(); return true;
                // Tables wrap: with NB_DIF = 2, left from 0 goes to 1 and right from 1 goes to 0.
                // Switching tables resets the focus to the player.
                case "left": _table_id = (_table_id <= 0 ? GetNbTables() - 1 : _table_id - 1); _SetFocus(EFocus.ME); _FillVars(); return true;
                case "table":
                case "right": _table_id = (_table_id < GetNbTables() - 1 ? _table_id + 1 : 0); _SetFocus(EFocus.ME); _FillVars(); return true;

                case "back":  _dialog.Close(); Game1.Get.SetGameModeId(Game1.GAME_MODE_MAINMENU); return true;
            }
            return false;
        }
        public void LoadContent()
        {
            _SetUpDialog();
        }

        private void _SetUpDialog()
        {
            _dialog = fgGame.Get.Content.Load<fgMenuDialog>("dlg/Rankings");
            _dialog.LoadContent();

            DuplicateLines(_dialog, NB_LINES_ON_SCREEN);
        }

        private void _HideLines(bool hide)
        {
            // Starts at index 1, so item 0 is never touched; Contains matches every row number,
            // including m_pos10 on the m_pos stem.
            for (int i = 1; i < _dialog.Items.Count; ++i)
            {
                for (int j = 0; j < names_to_dupe.Length; ++j)
                {
                    if (_dialog.Items[i].Id.Contains(names_to_dupe[j]))
                    {
                        _dialog.Items[i].Visible = !hide;
                    }
                }
            }
        }

        /// <summary>
        /// Clones each stem's row-1 item for rows 2 to nb_lines, moving it down LINE_HEIGHT per
        /// row, so row 10 sits 306 below row 1. Ids already present are skipped, so repeated calls
        /// add nothing, and a stem without a row-1 item gets no clones.
        /// </summary>
        public static void DuplicateLines(fgMenuDialog dialog, int nb_lines)
        {
            for (int i = 0; i < names_to_dupe.Length; ++i)
            {
                fgMenuText src = dialog.FindItemById(names_to_dupe[i] + "1");

                for (int j = 1; j < nb_lines; ++j)
                {
                    if (src != null)
                    {
                        String id = names_to_dupe[i] + (j + 1).ToString();
                        if (null == dialog.FindItemById(id))
                        {
                            fgMenuText data = new fgMenuText(src);

                            data.Id = id;
                            data.Pos.Y = src.Pos.Y + LINE_HEIGHT * j;

                            dialog.Items.Add(data);
                        }
                    }
                }
            }
        }
    }
}
