/*
 * Represents one local player slot. It pairs an optional controller PlayerIndex with the gamer
 * signed in on it, fetches that gamer's profile asynchronously and builds the gamer picture
 * texture on first use. Setting PlayerIndex clears the cached profile and picture, then starts
 * BeginGetProfile, and GetProfileCbk stores the result. Name uses the gamertag when someone is
 * signed in, and otherwise falls back to translated or plain "Player" text.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace velralix
{
    public class fgPlayer
    {
        GamerProfile _profile = null;

        PlayerIndex? _player_index = null;

        public PlayerIndex? PlayerIndex
        {
            get
            {
                return _player_index;
            }
            set
            {
                // The caches are cleared even when the same value is reassigned, which forces a
                // fresh profile fetch.
                _player_index = value;
                _profile = null;
                _gamer_picture = null;

                if (_player_index != null && SignedInGamer != null)
                    SignedInGamer.BeginGetProfile(GetProfileCbk, null);
            }
        }

        /// <summary>
        /// Returns a signed in gamer - it returns a copy and i don't know why
        /// </summary>
        public SignedInGamer SignedInGamer
        {
            get
            {
                if (PlayerIndex == null)
                    return null;
                // The code treats a null result as no gamer signed in on that controller.
                return Gamer.SignedInGamers[PlayerIndex.Value];
            }
        }

        /// <summary>
        /// If the gamer signed out before completion, or EndGetProfile throws, _profile stays null.
        /// </summary>
        public void GetProfileCbk(IAsyncResult ar)
        {
            if (SignedInGamer != null)
            {
                try
                {
                    _profile = SignedInGamer.EndGetProfile(ar);
                }
                catch (Exception)
                {
                    _profile = null;
                }
            }
        }

        /// <summary>
        /// Index of the local players in this app
        /// </summary>
        public int GameIndex { get; set; }

        public string Name
        {
            get
            {
                if (SignedInGamer != null)
                    return SignedInGamer.Gamertag;
                else if (fgInterface.Get != null && fgInterface.Get.TranslatedTextFromId != null)
                {
                    // In multiplayer, GameIndex 1 gives "Player 2" (using the translated word).
                    if (fgPlayers.IsMultiplayer)
                        return fgInterface.Get.TranslatedTextFromId.Invoke("Player") + " " + (GameIndex + 1).ToString();
                    else
                        return fgInterface.Get.TranslatedTextFromId.Invoke("Player");
                }

                if (fgPlayers.IsMultiplayer)
                    return "Player " + (GameIndex + 1).ToString();
                else
                    return "Player";
            }
        }

        Texture2D _gamer_picture = null;
        public Texture2D GamerPicture
        {
            get
            {
                // Null until GetProfileCbk has stored a profile.
                if (_profile != null)
                {
                    // The texture is built once per profile and kept until PlayerIndex is set
                    // again. The stream is disposed after loading.
                    if (_gamer_picture == null)
                        using (System.IO.Stream picture = _profile.GetGamerPicture())
                            _gamer_picture = Texture2D.FromStream(fgGame.Get.GraphicsDevice, picture);

                    return _gamer_picture;
                }
                else
                    return null;
            }
        }
    }
}
