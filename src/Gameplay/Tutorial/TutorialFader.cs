/*
 * Builds the tutorial fader's cut-out masks. Each Add method instantiates a mask prefab under the
 * container, centers it on a rect and sizes it in the container's local units. CleanUp destroys
 * every mask created so far.
 */
using System.Collections.Generic;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;

namespace Assets.Scripts.Gameplay.Tutorial
{
  public class TutorialFader : MonoBehaviour
  {
    #region Internal
    [NotNull]
    public TutorialMask rectMaskPrefab;
    [NotNull]
    public TutorialMask rectEmptyMaskPrefab;
    [NotNull]
    public TutorialMask circleMaskPrefab;
    [NotNull]
    public GameObject container;

    private readonly List<TutorialMask> masks = new List<TutorialMask>();

    public TutorialFader()
    {
    }

    public void AddRectMask(TutorialAnchorId id, Rect rect)
    {
      AddMask(Instantiate(rectMaskPrefab), id, rect);
    }

    public void AddCircleMask(TutorialAnchorId id, Rect rect)
    {
      AddMask(Instantiate(circleMaskPrefab), id, rect);
    }

    public void AddRectMaskWidthX2(TutorialAnchorId id, Rect rect)
    {
      // Width grows by 1.9 while xMin stays fixed, so the mask extends to the right: x 0 with
      // width 100 becomes width 190 with center 95. The rect is a copy, so the caller's rect is
      // unchanged.
      rect.width = rect.width * 1.9f;
      AddMask(Instantiate(rectMaskPrefab), id, rect);
    }

    public void AddRectEmptyMask(TutorialAnchorId id, Rect rect)
    {
      AddMask(Instantiate(rectEmptyMaskPrefab), id, rect);
    }

    public void CleanUp()
    {
      foreach (var mask in masks)
        Destroy(mask.gameObject);
      masks.Clear();
    }

    private void AddMask(TutorialMask mask, TutorialAnchorId id, Rect rect)
    {
      var maskRect = mask.GetComponent<RectTransform>();
      maskRect.SetParent(container.transform, false);
      maskRect.position = rect.center;
      // Size is converted from world into container space because sizeDelta is measured in the
      // parent's units.
      mask.Show(id, container.transform.InverseTransformVector(rect.size));
      masks.Add(mask);
    }

    #endregion
  }
}
