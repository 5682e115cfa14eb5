/*
 * The touch handlers only call the base class; the colors and text are not read here.
 */
using UnityEngine;

public class ButtonUpgrade : BaseInteract
{
	public Color highlightColor;
	public Color notEnoughCashColor;
	public TextMesh text;

	public override void OnTouch()
	{
		base.OnTouch();
	}

	public override void OnUnTouch()
	{
		base.OnUnTouch();
	}
}
