// Stand-in for the ads script the project carries (not the real ads plugin): SceneSetup enables
// and disables it on the player; it shows nothing.
using UnityEngine;

public class GoogleMobileAdsScript : MonoBehaviour {
}
