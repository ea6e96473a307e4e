/*
 * Contract for a loading task that exposes progress, a completed flag and a settable completion
 * callback.
 */
using System;

namespace Assets.Scripts.SceneLoading
{
    public interface ILoader
    {
        float Progress { get; }

        bool Completed { get; }


        Action OnLoadingComplete { get; set; }
    }
}
