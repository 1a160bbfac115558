/*
 * Once at start, reads the orientation from the cached game configuration and sets a perspective
 * camera's field of view to the portrait or landscape value; orthographic cameras are left
 * unchanged.
 */
using UnityEngine;

public class CameraOrientationConfigurations : MonoBehaviour
{
    [SerializeField]
    private float portraitFOV;

    [SerializeField]
    private float landscapeFOV;

    private GameConfigurationObject gameConfiguration;

    private Camera camera;

    void Start()
    {
        // The setting is read only here, so a later orientation change does not update the field
        // of view.
        gameConfiguration = ScriptableObjectsCache.CONFIG;
        camera = GetComponent<Camera>();

        if(!camera.orthographic) 
        {
            if(gameConfiguration.PortraitMode) 
            {
                camera.fieldOfView = portraitFOV;
            }
            else
            {
                camera.fieldOfView = landscapeFOV;
            }
        }
    }
}
