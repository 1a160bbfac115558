/*
 * Runs once in Awake to set the attached camera's field of view and, if enabled, its roll from the
 * config's portrait flag. In portrait the serialized FOV is taken as horizontal and converted to
 * the vertical angle that Unity's fieldOfView uses, with Camera.main's aspect; in landscape it is
 * used directly.
 */
using UnityEngine;

public class CameraPortraitAspectController : MonoBehaviour
{
    GameConfigurationObject gameConfiguration;

    Camera currentCamera;
    [SerializeField] float FOV = 120f;

    [SerializeField] float portraitRotation = 90;
    [SerializeField] float landscapeRotation;
	[SerializeField] bool setRotationPerOrientation;

    void Awake()
    {
        currentCamera = GetComponent<Camera>();
        gameConfiguration = ScriptableObjectsCache.CONFIG;

        if (gameConfiguration.PortraitMode)
        {
            currentCamera.fieldOfView = calcVertivalFOV(FOV, Camera.main.aspect);
        }
        else
        {
            currentCamera.fieldOfView = FOV;
        }

		if (setRotationPerOrientation) {
			transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, gameConfiguration.PortraitMode ? portraitRotation : landscapeRotation);
		}
    }

    float calcVertivalFOV(float hFOVInDeg, float aspectRatio)
    {
        float hFOVInRad = hFOVInDeg * Mathf.Deg2Rad;

        // Example: 120° at aspect 0.5625 gives tan 60° ≈ 1.732, divided by 0.5625 ≈ 3.08, atan ≈
        // 72°, so about 144° vertical.
        float vFOVInRad = 2 * Mathf.Atan(Mathf.Tan(hFOVInRad / 2) / aspectRatio);

        float vFOVInDeg = vFOVInRad * Mathf.Rad2Deg;

        return vFOVInDeg;
    }
}
