/*
 * Shows a floating hit number. SetHitSplash sets the text and a color by attack type, faces it
 * toward the headset and destroys it after one second. Update scales it up in the first 0.125 s,
 * down after 0.875 s, and raises it 1.2 units per second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HitSplash : MonoBehaviour 
{
	TextMeshPro _tmesh;

	public void SetHitSplash(string hit, ATTACKTYPE attacktype)
	{
		_tmesh = GetComponent<TextMeshPro>();
		_tmesh.text = hit;
		// Red is kept for any attack type the switch does not list.
		_tmesh.color = Color.red;

		switch(attacktype)
		{
		case ATTACKTYPE.POISON:
			_tmesh.color = Color.green;
			break;
			
		case ATTACKTYPE.FIRE:
			_tmesh.color = new Color(1, 0.5f, 0);
			break;
			
		case ATTACKTYPE.LIGHTING:
			_tmesh.color = Color.cyan;
			break;
			
		case ATTACKTYPE.UNDEFINED:
			_tmesh.color = new Color(1, 0.5f, 0);
			break;
		}

		transform.LookAt(GameHandler.instance.playerHeadset);
		// After LookAt, a 180 degree turn about y keeps the text from reading mirrored.
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y+180, 0);
		Destroy(gameObject, 1f);
	}



	private float _scaleTimer = 0f;
	private float _timeAlive = 0f;
	void Update()
	{
		if(_timeAlive < 0.125f)
			_scaleTimer += Time.deltaTime*8;
		else if(_timeAlive > 0.875f)
			_scaleTimer -= Time.deltaTime*8;

		_scaleTimer = Mathf.Max(0, Mathf.Min(1, _scaleTimer));

		transform.localScale = Vector3.one * _scaleTimer;
		_timeAlive += Time.deltaTime;

		transform.position += new Vector3(0, 1.2f * Time.deltaTime, 0);
	}
}
