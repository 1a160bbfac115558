/*
 * Looks up the localized name of the configured ambient by its prefix and shows it on the
 * lettering.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmbientUnlockedPanelController : MonoBehaviour {

  [SerializeField]
  private MainMenuAmbientLetteringController ambientLettering;

  public void UpdateTexts() {
    ambientLettering.SetAmbientName(StringTable.GetText("AMBIENT_" + AmbientsDataUtils.AMBIENTS_PREFIX[ScriptableObjectsCache.CONFIG.ambient]));
  }

}
