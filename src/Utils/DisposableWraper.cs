/*
 * Holds one IDisposable and disposes it when the component is disabled, which includes being
 * destroyed. The field is cleared afterwards so the object is disposed only once. Init replaces
 * the held object without disposing the previous one.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Add to any game object method for handle destroying event
    /// For automatically remove subscrition
    /// </summary>
    public class DisposableWraper : MonoBehaviour
    {
        private IDisposable disposable;

        private void OnDisable()
        {
            this.disposable?.Dispose();
            this.disposable = null;
        }

        public void Init(IDisposable disposable)
        {
            this.disposable = disposable;
        }

        public void Destroy()
        {
            Destroy(this);
        }
    }
}
