/*
 * Serializable tile option data (sprites plus a hidden letter) and a component grouping such
 * options under one suit type.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
  [Serializable]
  public class TileOptionBase
  {
    public Sprite[] sprites;
    
    [HideInInspector]
    public char letter;
  }
  
  public class TileSuit : MonoBehaviour
  {
    public TileSuitType type;

    public TileOptionBase[] tileOptions = new TileOptionBase[0];
  }
}
