/*
 * Command that places the main camera at an absolute position with a given orthographic size and
 * completes at once. Unlike CmdMoveCamera, it overwrites z as well.
 */
using UnityEngine;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdSetupCamera : ICommand
    {
        public Vector3 position;
        public float size;

        public CmdSetupCamera(Vector3 position, float size)
        {
            this.position = position;
            this.size = size;
        }
        public void Execute(Executor executor)
        {
            Camera.main.orthographicSize = size;
            Camera.main.transform.position = position;
            Completed = true;
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
        }
    }
}
