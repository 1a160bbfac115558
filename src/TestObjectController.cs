/*
 * Deactivates this GameObject in production builds and leaves it active in every other build type.
 */
using UnityEngine;

public class TestObjectController : MonoBehaviour {

    [SerializeField]
    private GameConfigurationObject gameConfiguration;

    private void Awake()
    {
        gameObject.SetActive(!(gameConfiguration.buildType == BuildType.PRODUCTION));
    }

}
