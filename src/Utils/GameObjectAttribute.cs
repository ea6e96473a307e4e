/*
 * Inspector marker attribute that carries a component type and a prefab flag for a property drawer
 * to read.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils
{
  public class GameObjectAttribute : PropertyAttribute
  {
    public Type conponentType;
    public bool isPrefab;

    public GameObjectAttribute(Type conponentType, bool isPrefab)
    {
      this.conponentType = conponentType;
      this.isPrefab = isPrefab;
    }
  }
}
