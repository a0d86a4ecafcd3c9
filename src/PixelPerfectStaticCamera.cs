/*
 * Sets the attached camera's orthographic size to 1.171875 per unit of size every frame, in edit
 * and play mode.
 */
using System;
using UnityEngine;
using Random = System.Random;

[ExecuteInEditMode]
public class PixelPerfectStaticCamera : MonoBehaviour {
    private Camera _camera;
    public int size = 1;

    private void Start() {
        _camera = GetComponent<Camera>();
    }

    void Update() {
        // Start does not always run before Update in edit mode, so the camera is fetched here when
        // missing.
        if (!_camera) {
            _camera = GetComponent<Camera>();
        }
        
        _camera.orthographicSize = 1.171875f * size;
    }
}
