/*
 * Resets the GameObject's name to objName, recorded by PackageManager.InitObj, whenever the object
 * is disabled. Recycle forwards to PackageManager.RecycleObj.
 */
using UnityEngine;

public class PackageItem : MonoBehaviour
{
    public string objName;

	void OnDisable()
    {
        gameObject.name = objName;
	}

    void Recycle()
    {
        PackageManager.RecycleObj(gameObject);
    }
	
}
