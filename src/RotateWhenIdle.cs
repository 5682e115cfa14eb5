/*
 * Spins and bobs an item in place until it is grabbed; the grab handler then disables the
 * component, which stops Update.
 */
using UnityEngine;

public class RotateWhenIdle : MonoBehaviour
{
	public bool shouldRotate = true;
	public Vector3 rotateDir = new Vector3(0, 90, 0);

	public bool shouldMoveUpDown = true;
	public Vector3 upDownAmount = new Vector3(0, 0.05f, 0);
	Vector3 startPos;
	Rigidbody rigidb;
	void Start()
	{
		startPos = transform.position;
		rigidb = GetComponent<Rigidbody>();
		startRotation = transform.eulerAngles;

		var interactableObject = GetComponent<VRTK.VRTK_InteractableObject>();
		if(interactableObject)
		{
			interactableObject.InteractableObjectGrabbed += _interObj_InteractableObjectGrabbed;

		}
	}

	private void _interObj_InteractableObjectGrabbed(object sender, VRTK.InteractableObjectEventArgs e)
	{
		enabled = false;
	}

	bool grabbedOnce = false;
	Vector3 startRotation;

	void Update()
	{


		if (shouldRotate)
		{
			// Each frame adds rotateDir times the frame time to the stored angles, so rotateDir is
			// in degrees per second: 90 on y gives a quarter turn per second.
			transform.rotation = Quaternion.Euler(startRotation.x + rotateDir.x * Time.deltaTime, 
												  startRotation.y + rotateDir.y * Time.deltaTime,
												  startRotation.z + rotateDir.z * Time.deltaTime);
			startRotation = transform.eulerAngles;
		}

		if (shouldMoveUpDown)
		{
			// The item bobs by sin(2t) times upDownAmount around its start position, 0.05 up and
			// down with the default. Velocity is zeroed so physics does not pull it away, which
			// needs a Rigidbody.
			transform.position = startPos + Mathf.Sin(Time.time * 2) * upDownAmount; 
			rigidb.velocity = Vector3.zero;
		}
	}
}
