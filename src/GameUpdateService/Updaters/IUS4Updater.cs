namespace GameUpdateService.Updaters
{
    using System;
    using Fenberia.Data.Models;
    using Fenberia.Data.Models.Update;

    /// <summary>
    /// Updates and repairs a game's files from its update server, reporting each stage.
    /// </summary>
    public interface IUS4Updater
    {
        event Action UpdateStart;

        event Action<long> UpdatePrepare;

        event Action<int, long> UpdateProgress;

        event Action RecoverCheck;

        event Action<long> RecoverStart;

        event Action<int, long> RecoverProgress;

        event Action RecoverEnd;

        event Action<UpdateErrorData> UpdateError;

        event Action<CommonEventArgs> UpdateCommonEvent;

        event Action UpdateComplete;

        event Action UpdateStop;

        void Init(GameInfo gameInfo, string installPath);

        /// <summary>
        /// Returns at once; the pass runs on a worker.
        /// </summary>
        void Start();
    }
}
