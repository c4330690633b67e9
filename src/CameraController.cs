using UnityEngine;

/// <summary>
/// Moves the main camera: it follows the transform given to AddCamera and stays inside the
/// bounds of the current map set by SetBounds (its view is kept inside when the map is wider
/// than the view, else it centres on the map).
/// </summary>
public class CameraController : MonoBehaviour {

    private Transform target;
    private float minX, maxX, minY, maxY;
    private bool hasBounds;

    public void SetBounds(float minX, float maxX, float minY, float maxY) {
        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
        hasBounds = true;
        if (target != null) {
            CenterOnMe(target.position);
        }
    }

    public void AddCamera(Transform target) {
        this.target = target;
        CenterOnMe(target.position);
    }

    public void CenterOnMe(Vector3 pos) {
        Camera cam = Camera.main;
        if (cam == null) {
            return;
        }
        Transform camTransform = cam.transform;
        float x = pos.x;
        float y = pos.y;
        if (hasBounds) {
            float halfH = cam.orthographic ? cam.orthographicSize : 0f;
            float halfW = halfH * cam.aspect;
            x = Clamp(x, minX + halfW, maxX - halfW);
            y = Clamp(y, minY + halfH, maxY - halfH);
        }
        camTransform.position = new Vector3(x, y, camTransform.position.z);
    }

    float Clamp(float v, float min, float max) {
        return min > max ? (min + max) * 0.5f : Mathf.Clamp(v, min, max);
    }

    void LateUpdate() {
        if (target != null && target.gameObject.activeInHierarchy) {
            CenterOnMe(target.position);
        }
    }
}
