/*
 * Puts the score pop-up's mesh on the layer drawn above the HUD when it starts.
 */
using Assets.Scripts.Gameplay.Core;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    [RequireComponent(typeof(MeshRenderer))]
    public class ScoreEffect : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<MeshRenderer>().sortingLayerName = GameplaySettings.layerOverhudName;
        }
    }
}
