/*
 * Contract for an object that writes and reads its records through network packets in numbered
 * sync rounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace FiskalClif.ScoreMgmt
{
	public interface IOnlineSyncTarget
	{
		int synchronizationRounds();
		void startSynchronization();
		void endSynchronization();
		void prepareForSending(int syncRound);
		bool writeTransferRecord(PacketWriter writer);
		bool readTransferRecord(PacketReader reader);
	}
}
