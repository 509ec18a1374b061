using System;

namespace ZendaTro
{
    /// <summary>
    /// Runs a transform on the game state and records it for the server.
    /// </summary>
    public interface ISubmitTransform
    {
        void DoTransform(Action<ApiParams, GameStateData> f);
        void DoTransform<T1>(Action<ApiParams, GameStateData, T1> f, T1 p1) where T1 : TransformApi.IParams;
        RETURN DoTransformWithResult<RETURN, T1>(Func<ApiParams, GameStateData, T1, RETURN> f, T1 p1) where T1 : TransformApi.IParams;
        RETURN DoTransformWithResult<RETURN>(Func<ApiParams, GameStateData, RETURN> f);
        void UpdateTeamPrivateCode(string privateCode);
    }
}
