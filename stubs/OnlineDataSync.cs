// Stand-in for the Xbox LIVE peer sync of the leaderboards, a service these machines lack. The
// component only records whether it was started; stopping it calls the given callback at once.
// What a sync target saves and loads is real: fgGame writes it to the scores file.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace velralix
{
    public interface IOnlineSyncTarget
    {
        void save(BinaryWriter writer);
        void load(BinaryReader reader);
    }

    public class OnlineDataSyncManager : GameComponent
    {
        public OnlineDataSyncManager(int updateOrder, Game game)
            : base(game)
        {
            UpdateOrder = updateOrder;
            Enabled = false;
        }

        public void start(SignedInGamer gamer, IOnlineSyncTarget target)
        {
            Enabled = true;
        }

        public void stop(Action onStopped, bool waitForPeers)
        {
            Enabled = false;
            if (onStopped != null)
                onStopped();
        }
    }
}
