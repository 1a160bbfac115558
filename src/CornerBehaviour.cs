using UnityEngine;

/// <summary>
/// Empty component, kept as a marker on corner objects.
/// </summary>
public class CornerBehaviour : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

}
