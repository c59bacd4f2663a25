/*
 * Declares two camera render modes, Low and UnLimited, and nothing else.
 */
using UnityEngine;

public enum CameraRenderReflashMode { Low, UnLimited };
