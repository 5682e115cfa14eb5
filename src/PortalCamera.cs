/*
 * Each frame, places every portal camera where the main camera would stand relative to the
 * destination if the source portal were the destination turned around, and clips its view at the
 * destination plane.
 */
using UnityEngine;

public class PortalCamera : MonoBehaviour
{
	public static Vector3 ZeroV3 = new Vector3(0,0,0);
	public static Vector3 OneV3  = new Vector3(1, 1, 1);
	public Camera MainCamera;
	public Camera[] PortalCameras;
	public Transform Source;
	public Transform Destination;

	public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
	{
		return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
	}
	public static Vector4 PosToV4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 1.0f); }
	public static Vector3 ToV3(Vector4 v)    { return new Vector3(v.x, v.y, v.z); }
	void Update ()
	{
		foreach(Camera cam in PortalCameras){
			// Moves into source-local space and turns 180 degrees about up, so looking into the
			// source maps to looking out of the destination.
			Matrix4x4 matrix = Matrix4x4.TRS(ZeroV3, Quaternion.AngleAxis(180.0f, Vector3.up), OneV3) * Source.worldToLocalMatrix;
			Vector3 new_pos = ToV3(matrix * PosToV4(MainCamera.transform.position));
			Quaternion new_rotation = QuaternionFromMatrix(matrix) * MainCamera.transform.rotation;
			cam.transform.position = Destination.TransformPoint(new_pos);
			cam.transform.rotation = Destination.rotation * new_rotation;
			
			Vector4 plane = new Vector4(Destination.forward.x, Destination.forward.y, Destination.forward.z,
			                            Vector3.Dot(Destination.position, -Destination.forward));
			// The destination plane, given as normal and distance, is carried into camera space so
			// the oblique near clip plane lies on the portal.
			Vector4 q = cam.worldToCameraMatrix.inverse.transpose * plane;
			cam.projectionMatrix = MainCamera.CalculateObliqueMatrix(q);
		}
    }
}
