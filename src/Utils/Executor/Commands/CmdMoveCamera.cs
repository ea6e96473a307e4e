/*
 * Command that sets the main camera's orthographic size, shifts the camera by a relative offset,
 * and then completes at once.
 */
using UnityEngine;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdMoveCamera : ICommand
    {
        readonly float offsetX;
        readonly float offsetY;
        
        public float size;

        public CmdMoveCamera(float offsetX, float offsetY, float size)
        {
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.size = size;
        }
        public void Execute(Executor executor)
        {
            Camera.main.orthographicSize = size;
            var pos = Camera.main.transform.position;
            // The offsets add to the current position and z is kept. From (1, 2, -10) with offsets
            // (3, -1), the camera ends at (4, 1, -10).
            Camera.main.transform.position = new Vector3(pos.x + offsetX, pos.y + offsetY, pos.z);
            
            Completed = true;
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
        }
    }
}
