/*
 * Instantiates the hero prefab as a child on Awake and destroys that instance on teardown.
 */
using Assets.Scripts.Story.Dialogs;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
  public class LocationHeroPlaceHolder : MonoBehaviour
  {
    private HeroViewScene hero;
    public HeroId id;
    public HeroPoseId poseId;
    public HeroViewScene heroPrefab;

    private void Awake()
    {
      hero = Instantiate(heroPrefab, transform);
    }

    private void OnDestroy()
    {
      if (hero)
      {
        Destroy(hero);
        hero = null;
      }
    }
  }
}
