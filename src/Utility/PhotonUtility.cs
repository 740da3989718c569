/*
 * Photon room helpers: one gives a 1-based player number by sorting the room's players by ID, and
 * one gives a clock that uses network time in a room and local time otherwise.
 */
using System.Linq;

namespace UnityGame.Utility
{
    public static class PhotonUtility
    {
        /// <summary>
        /// プレイヤーID、ルームに入っていない場合は1になります
        /// </summary>
        public static int MyID
        {
            get
            {
                int result = 1;
                if( PhotonNetwork.inRoom )
                {
                    var roomPlayers = PhotonNetwork.playerList.OrderBy( x => x.ID ).ToList();
                    // The number is the position in the ID-sorted list plus one; for example, IDs
                    // 3, 7 and 12 give player 7 the number 2. If no player matches, IndexOf(null)
                    // returns -1 and the result is 0.
                    result = roomPlayers.IndexOf( roomPlayers.FirstOrDefault( x => x.ID == PhotonNetwork.player.ID ) ) + 1;
                }
                return result;
            }
        }

        public static int OwnerID( this int ownerId )
        {
            int result = 1;
            if( PhotonNetwork.inRoom )
            {
                var roomPlayers = PhotonNetwork.playerList.OrderBy( x => x.ID ).ToList();
                result = roomPlayers.IndexOf( roomPlayers.FirstOrDefault( x => x.ID == ownerId ) ) + 1;
            }
            return result;
        }

        public static float Time
        {
            get
            {
                if( PhotonNetwork.inRoom )
                {
                    return (float)PhotonNetwork.time;
                }
                else
                {
                    return UnityEngine.Time.time;
                }
            }
        }
    }
}
