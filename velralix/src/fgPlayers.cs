/*
 * Keeps NB_PLAYERS fgPlayer slots in a static array. ResetDefault must run after NB_PLAYERS is set
 * and before IsMultiplayer, SignedIn or DEBUGSetMulti, since those index PlayersList. Slot 0 gets
 * the game's default controller and the other slots get none.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace velralix
{
    public static class fgPlayers
    {
        public static int NB_PLAYERS = 0;

        public static fgPlayer[] PlayersList;

        public static void ResetDefault()
        {
            PlayersList = new fgPlayer[NB_PLAYERS];

            for (int i = 0; i < NB_PLAYERS; i++)
            {
                PlayersList[i] = new fgPlayer();
                PlayersList[i].GameIndex = i;

                if (i == 0)
                    PlayersList[i].PlayerIndex = fgGame.Get.DefaultPlayer;
                else
                    PlayersList[i].PlayerIndex = null;
            }
        }

        /// <summary>
        /// Needs NB_PLAYERS of at least 2, because slot 1 is written directly.
        /// </summary>
        public static void DEBUGSetMulti()
        {
            ResetDefault();

            PlayersList[0].PlayerIndex = fgGame.Get.DefaultPlayer;
            PlayersList[1].PlayerIndex = PlayerIndex.Two;
        }

        /// <summary>
        /// With more than one slot, multiplayer depends only on slot 1 having a controller.
        /// </summary>
        public static bool IsMultiplayer
        {
            get
            {
                if (NB_PLAYERS == 1) return false;
                return PlayersList[1].PlayerIndex != null;
            }
        }

        /// <summary>
        /// Reassigning the same index runs the setter, which drops the old profile and fetches the
        /// newly signed-in gamer's profile.
        /// </summary>
        public static void SignedIn(Object o, SignedInEventArgs args)
        {
            for (int i = 0; i < NB_PLAYERS; i++)
                if (PlayersList[i].PlayerIndex != null)
                    if (PlayersList[i].PlayerIndex.Value == args.Gamer.PlayerIndex)
                        PlayersList[i].PlayerIndex = args.Gamer.PlayerIndex;
        }
    }
}
