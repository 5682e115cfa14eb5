/*
 * Draws one editor link from a node's out point to another node's in point, with the linked next
 * rule's probability on a dark label at the midpoint and an x button beside it. Every Draw copies
 * the in-point node's title into the next rule's target name. Pressing x removes that next rule
 * from every rule of whichever generator rule object was passed in. It then marks the link
 * deleted, so later Draw calls do nothing, and hands the link to the owner's remove callback.
 */
using System;
using UnityEngine;
using UnityEditor;

public class Connection
{
    public ConnectionPoint inPoint;
    public ConnectionPoint outPoint;
    public Action<Connection> OnClickRemoveConnection;

    private RoomGeneratorRule _roomGenRule;
    private WorldGeneratorRule _worldGenRule;
    private NextRule _nextRule;
    private GUIStyle _probabilityStyle;
    public static bool isControlDown;
    private bool _deleted = false;
    Texture2D bgTexture;

    /// <summary>
    /// The two constructors differ only in which generator rule object they keep, and the delete
    /// step checks each one for null.
    /// </summary>
    public Connection(ConnectionPoint inPoint, ConnectionPoint outPoint, Action<Connection> OnClickRemoveConnection, NextRule rule, RoomGeneratorRule _rg)
    {
        // A 1x1 half-transparent black texture serves as the background behind the probability
        // text.
        bgTexture = new Texture2D(1, 1);
        bgTexture.SetPixel(0, 0, new Color(0, 0, 0, 0.5f));
        bgTexture.Apply();

        _roomGenRule = _rg;

        _probabilityStyle = new GUIStyle();
        _probabilityStyle.fontStyle = FontStyle.Bold;
        _probabilityStyle.fontSize = 12;
        _probabilityStyle.richText = true;

        this._nextRule = rule;
        this.inPoint = inPoint;
        this.outPoint = outPoint;
        this.OnClickRemoveConnection = OnClickRemoveConnection;
    }
    public Connection(ConnectionPoint inPoint, ConnectionPoint outPoint, Action<Connection> OnClickRemoveConnection, NextRule rule, WorldGeneratorRule _wg)
    {
        bgTexture = new Texture2D(1, 1);
        bgTexture.SetPixel(0, 0, new Color(0, 0, 0, 0.5f));
        bgTexture.Apply();

        _worldGenRule = _wg;

        _probabilityStyle = new GUIStyle();
        _probabilityStyle.fontStyle = FontStyle.Bold;
        _probabilityStyle.fontSize = 12;
        _probabilityStyle.richText = true;

        this._nextRule = rule;
        this.inPoint = inPoint;
        this.outPoint = outPoint;
        this.OnClickRemoveConnection = OnClickRemoveConnection;
    }

    public void Draw()
    {
        if (_deleted)
            return;

        // A renamed rule keeps the next rules that point at it.
        _nextRule.nextName = inPoint.node.title;

        // These are the centres of the two point rects. For example, a 10x20 rect at (100,50)
        // gives 100+5 and 50+10, which is (105,60).
        Vector2 from = outPoint.rect.position + new Vector2(outPoint.rect.width, outPoint.rect.height) * 0.5f;
        Vector2 to = inPoint.rect.position + new Vector2(inPoint.rect.width, inPoint.rect.height) * 0.5f;
        Vector2 middle = (from + to) * 0.5f;
        Handles.DrawLine(from, to);

        _probabilityStyle.normal.background = bgTexture;
        // The label is 40 wide and sits 24 above the midpoint, so it stays clear of the 16x16
        // button centred there.
        GUI.Label(new Rect(middle.x - 20f, middle.y - 24f, 40f, 16f), "<color=white>" + _nextRule.probability + "</color>", _probabilityStyle);

        if (GUI.Button(new Rect(middle.x - 8f, middle.y - 8f, 16f, 16f), "x"))
        {
            // Drops the next rule from whichever rule holds it.
            if (_roomGenRule != null)
                foreach (RoomGeneratorRule.RoomGenRule r in _roomGenRule.ruleset)
                    if (r.nextRules != null) r.nextRules = Array.FindAll(r.nextRules, n => n != _nextRule);
            if (_worldGenRule != null)
                foreach (WorldGeneratorRule.WorldGenRule r in _worldGenRule.ruleset)
                    if (r.nextRules != null) r.nextRules = Array.FindAll(r.nextRules, n => n != _nextRule);
            // This is set before the callback, so any later Draw on this object returns at once.
            _deleted = true;
            if (OnClickRemoveConnection != null)
                OnClickRemoveConnection(this);
        }
    }
}

public enum ConnectionPointType { In, Out }
