/*
 * Records one requested game-state call: its method name, its arguments, a snapshot of the
 * client's ApiParams and timestamps. The session start time is a static shared by every instance
 * and set by the first instance built with the named constructor, so sessionTime is the time since
 * that first transform. GameState, OpponentState and Context start null here and are left for
 * other code to fill.
 */
using System;
using Util = ZendaTro.Util;

namespace ZendaTro
{
    public class GameStateTransform
    {
        public int Sequence;
        public string Method;
        public object[] Params;
        public GameStateData GameState;
        public GameStateData OpponentState;
        public ApiParamsSnapshot ClientState;
        public ApiParams Context;
        public DateTime clientTime;
        static DateTime sessionStartTime = DateTime.MinValue;
        public TimeSpan sessionTime;
        public int DataVersion;

        public GameStateTransform()
        {
        }

        public GameStateTransform(string methodName,
                                  ApiParams state,
                                  object[] p = null)
        {
            // Null arguments become an empty array, so Params is never null after this
            // constructor.
            if (p == null)
                p = new object[] { };

            Method = methodName;
            Params = p;
            ClientState = new ApiParamsSnapshot(state);

            GameState = null;
            OpponentState = null;
            Context = null;

            if (sessionStartTime == DateTime.MinValue)
            {
                sessionStartTime = ServerTime.UtcNow;
            }

            clientTime = ServerTime.UtcNow;
            sessionTime = clientTime - sessionStartTime; // TimeSpan
        }
    }
}
