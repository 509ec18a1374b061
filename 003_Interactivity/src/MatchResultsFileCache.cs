/*
 * Stores the parameters of a match-result write as JSON in the app's temporary cache folder, then
 * sends them as the WriteMatchResults transform through the game state manager. GetCache creates
 * the file manager lazily, so Save and Write can be called in any order, and the parameterless
 * Write submits whatever was last saved.
 */
using dalnevex.soccer;

using ZendaTro;
using WriteMatchResultsParams = ZendaTro.TransformApi.WriteMatchResultsParams;
using WriteMatchResultsOutParams = ZendaTro.TransformApi.WriteMatchResultsOutParams;

public static class MatchResultsFileCache
{
    private static JsonFileManager<WriteMatchResultsParams> _cache;

    private static JsonFileManager<WriteMatchResultsParams> GetCache()
    {
        Create();

        return _cache;
    }

    private static void Create()
    {
        if (_cache == null)
        {
            _cache = new JsonFileManager<WriteMatchResultsParams>(UnityEngine.Application.temporaryCachePath, "WriteMatchResultsOutParams.json", () =>
            {
                return new WriteMatchResultsParams();
            });
        }
    }

    /// <summary>
    /// Saves a 0–1 loss with an empty opponent record, so a later parameterless Write reports a
    /// loss unless a newer Save replaces it.
    /// </summary>
    public static void Clear()
    {
        WriteMatchResultsParams p = new WriteMatchResultsParams();
        p.matchResult = MatchResult.Loss;
        p.goals = 0;
        p.opponentGoals = 1;
        p.opponentRecord = new SeasonRecord();
        Save(p);
    }

    public static void Save(WriteMatchResultsParams p)
    {
        GetCache().Save(p);
    }

    public static WriteMatchResultsOutParams Write()
    {
        var p = GetCache().Load();
        return Write(p);
    }

    /// <summary>
    /// Bypasses the file and runs the transform directly with the given parameters, returning its
    /// out params.
    /// </summary>
    public static WriteMatchResultsOutParams Write(WriteMatchResultsParams p)
    {
        return Manager<GameStateManager>.Instance.DoTransformWithResult<WriteMatchResultsOutParams, WriteMatchResultsParams>(TransformApi.WriteMatchResults, p);
    }
}
