using UnityEngine;

public static class UtilityMethods
{
    public static Quaternion SmoothlyLook(Transform fromTransform, Vector3 toVector3)
    {
        // LookRotation needs a nonzero direction, so equal positions keep the current rotation.
        // The rotation is the world one, as the target direction is.
        if (fromTransform.position == toVector3)
        {
            return fromTransform.rotation;
        }

        var target = Quaternion.LookRotation(toVector3 - fromTransform.position);
        // Closes about 10 × deltaTime of the gap each frame: at 60 fps, roughly a sixth.
        return Quaternion.Slerp(fromTransform.rotation, target, Time.deltaTime * 10);
    }

    // This can be used to make 3D UI elements
    public static void MoveUiElementToWorldPosition(RectTransform rectTransform, Vector3 worldPosition)
    {
        // Create position screenPoint in the proper x and y coordinates
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(worldPosition);

        rectTransform.position = screenPoint;
    }
}
