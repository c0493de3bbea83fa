/*
 * Finds a GameObject by hierarchy path; when includeInactive is set, only the root is looked up
 * globally and the rest is searched under its transform.
 */
using UnityEngine;

public static class GameObjectFinder
{
    public static GameObject Find(string hierarchyPath, bool includeInactive = true)
    {
        if (includeInactive)
        {
            // For "Canvas/Panel/Button" the root is "Canvas" and "Panel/Button" is searched below
            // it.
            string path = hierarchyPath.Substring(0, hierarchyPath.IndexOf('/'));

            GameObject parent = GameObject.Find(path);

            if (parent != null)
            {
                Transform newRootTransform = parent.transform.FindChild(hierarchyPath.Substring(hierarchyPath.IndexOf('/') + 1));
                    
                return newRootTransform.gameObject;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return GameObject.Find(hierarchyPath);
        }
    }
}
