/*
 * Shares an IOnlineSyncTarget with other players of the same score version. While enabled it joins
 * a session of that version, or creates one and waits for another player. When two meet, each
 * sends the other the records of one round a frame, then an empty packet to say it is done, and
 * merges the records it receives; once both are done it leaves and looks again later.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Util;

namespace FiskalClif.ScoreMgmt
{
    public class OnlineDataSyncManager : GameComponent
    {
        private static readonly TimeSpan SearchInterval = TimeSpan.FromSeconds(30);

        private readonly int Version;
        private IOnlineSyncTarget target;
        private NetworkSession session;
        private TimeSpan searchDelay = TimeSpan.Zero;
        private bool isTransferring = false, sentAll, receivedAll;
        private int round;
        private AfterStopDelegate afterStop;

        public SignedInGamer HostGamer { get; private set; }

        public OnlineDataSyncManager(int version, Game game) : base(game)
        {
            this.Version = version;
            this.Enabled = false;
        }

        public void start(SignedInGamer gamer, IOnlineSyncTarget syncTarget)
        {
            if (this.Enabled && this.HostGamer == gamer) return;
            this.HostGamer = gamer;
            this.target = syncTarget;
            this.searchDelay = TimeSpan.Zero;
            this.Enabled = true;
        }

        /// <summary>
        /// Leaves any session, disables the manager and then calls afterStop: at once unless a
        /// transfer is under way and immediately is false, in which case the transfer finishes first.
        /// </summary>
        public void stop(AfterStopDelegate afterStop, bool immediately)
        {
            this.afterStop = afterStop;
            if (immediately || !this.isTransferring) this.leave();
        }

        public override void Update(GameTime gameTime)
        {
            if (this.session == null)
            {
                if ((this.searchDelay -= gameTime.ElapsedGameTime) <= TimeSpan.Zero) this.search();
            }
            else
            {
                this.session.Update();
                if (this.isTransferring) this.transfer();
            }
            base.Update(gameTime);
        }

        private void search()
        {
            var properties = new NetworkSessionProperties();
            properties[0] = this.Version;
            var gamers = new SignedInGamer[] { this.HostGamer };
            var found = NetworkSession.Find(NetworkSessionType.PlayerMatch, gamers, properties);
            this.session = found.Count > 0 ? NetworkSession.Join(found[0]) :
                NetworkSession.Create(NetworkSessionType.PlayerMatch, gamers, 2, 0, properties);
            this.session.GamerJoined += delegate { this.beginTransfer(); };
            this.session.GamerLeft += delegate { this.receivedAll = true; };
        }

        private void beginTransfer()
        {
            this.target.startSynchronization();
            this.isTransferring = true;
            this.sentAll = this.receivedAll = false;
            this.target.prepareForSending(this.round = 0);
        }

        /// <summary>
        /// Sends one round a frame, and with it the entries added since the last frame.
        /// </summary>
        private void transfer()
        {
            var me = this.session.LocalGamers[0];
            while (this.target.writeTransferRecord(Utils.PWrite))
                me.SendData(Utils.PWrite, SendDataOptions.ReliableInOrder);
            if (!this.sentAll && ++this.round < this.target.synchronizationRounds())
                this.target.prepareForSending(this.round);
            else if (!this.sentAll)
            {
                // An empty packet: this side has sent every round.
                me.SendData(Utils.PWrite, SendDataOptions.ReliableInOrder);
                this.sentAll = true;
            }
            while (me.IsDataAvailable)
            {
                NetworkGamer sender;
                if (me.ReceiveData(Utils.PRead, out sender) == 0)
                    this.receivedAll = true;
                else
                    while (this.target.readTransferRecord(Utils.PRead)) { }
            }
            if (this.sentAll && this.receivedAll) this.leave();
        }

        private void leave()
        {
            if (this.isTransferring) this.target.endSynchronization();
            this.isTransferring = false;
            if (this.session != null) this.session.Dispose();
            this.session = null;
            this.searchDelay = SearchInterval;
            if (this.afterStop != null)
            {
                var after = this.afterStop;
                this.afterStop = null;
                this.Enabled = false;
                this.HostGamer = null;
                after();
            }
        }
    }
}
