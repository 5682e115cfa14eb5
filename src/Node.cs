/*
 * Editor graph node for one rule of either a world or a room generator rule object. The
 * constructor used sets one rule field and leaves the other null. Draw takes the title from the
 * rule name, then draws both connection points and the box. ProcessEvents handles left-click
 * selection, dragging and a right-click remove menu. While the node is selected, it also handles
 * typing that edits the rule's name in the generator's ruleset. It returns true only for a drag
 * step that moved the node.
 */
using UnityEngine;
using System;
using UnityEngine.AI;
using System.Linq;
using UnityEditor;

public class Node
{
    public Rect rect;
    public string title;
    public bool isDragged;
    public bool isSelected;
    public WorldGeneratorRule.WorldGenRule _worldRule;
    public RoomGeneratorRule.RoomGenRule _roomRule;
    RoomGeneratorRule _roomGenerator;
    WorldGeneratorRule _worldGenerator;
    public ConnectionPoint inPoint;
    public ConnectionPoint outPoint;
    public GUIStyle style;
    private GUIStyle fieldStyle;
    public GUIStyle defaultNodeStyle;
    public GUIStyle selectedNodeStyle;
    public GUIStyle permissionsStyle;
    public Action<Node> OnRemoveNode;
    GameObject _gameobjectForNode;

    /// <summary>
    /// World-rule variant. It leaves _roomRule and _roomGenerator null, so Draw and ProcessEvents
    /// take the world branches.
    /// </summary>
    public Node(Vector2 position, WorldGeneratorRule.WorldGenRule rule, string name, float width, float height, GUIStyle nodeStyle, GUIStyle selectedStyle, GUIStyle inPointStyle, GUIStyle outPointStyle, Action<ConnectionPoint> OnClickInPoint, Action<ConnectionPoint> OnClickOutPoint, Action<Node> OnClickRemoveNode, WorldGeneratorRule _wg)
    {
        _worldGenerator = _wg;

        _worldRule = rule;

        permissionsStyle = new GUIStyle();
        permissionsStyle.alignment = TextAnchor.MiddleCenter;
        permissionsStyle.richText = true;
        permissionsStyle.fontStyle = FontStyle.Bold;
        permissionsStyle.fontSize = 9;

        this.title = name;
        rect = new Rect(position.x, position.y, width, height);
        style = nodeStyle;
        inPoint = new ConnectionPoint(this, ConnectionPointType.In, inPointStyle, OnClickInPoint);
        outPoint = new ConnectionPoint(this, ConnectionPointType.Out, outPointStyle, OnClickOutPoint);
        defaultNodeStyle = nodeStyle;
        selectedNodeStyle = selectedStyle;
        // This chained assignment changes the GUIStyle objects that were passed in, so anything
        // else sharing those styles also becomes middle-centred.
        style.alignment = defaultNodeStyle.alignment = selectedNodeStyle.alignment = inPointStyle.alignment = TextAnchor.MiddleCenter;
        OnRemoveNode = OnClickRemoveNode;
    }
    /// <summary>
    /// Room-rule variant. It leaves _worldRule and _worldGenerator null, so the room branches run.
    /// </summary>
    public Node(Vector2 position, RoomGeneratorRule.RoomGenRule rule, string name, float width, float height, GUIStyle nodeStyle, GUIStyle selectedStyle, GUIStyle inPointStyle, GUIStyle outPointStyle, Action<ConnectionPoint> OnClickInPoint, Action<ConnectionPoint> OnClickOutPoint, Action<Node> OnClickRemoveNode, RoomGeneratorRule _rg)
    {
        fieldStyle = new GUIStyle();
        _roomGenerator = _rg;

        _roomRule = rule;

        permissionsStyle = new GUIStyle();
        permissionsStyle.alignment = TextAnchor.MiddleCenter;
        permissionsStyle.richText = true;
        permissionsStyle.fontStyle = FontStyle.Bold;
        permissionsStyle.fontSize = 9;

        this.title = name;
        rect = new Rect(position.x, position.y, width, height);
        style = nodeStyle;
        inPoint = new ConnectionPoint(this, ConnectionPointType.In, inPointStyle, OnClickInPoint);
        outPoint = new ConnectionPoint(this, ConnectionPointType.Out, outPointStyle, OnClickOutPoint);
        defaultNodeStyle = nodeStyle;
        selectedNodeStyle = selectedStyle;
        style.alignment = defaultNodeStyle.alignment = selectedNodeStyle.alignment = inPointStyle.alignment = TextAnchor.MiddleCenter;

        OnRemoveNode = OnClickRemoveNode;
    }

    public void Drag(Vector2 delta)
    {
        rect.position += delta;
    }

    public void Draw()
    {
        // Typing renames the rule, so the title follows its name.
        title = _roomRule != null ? _roomRule.ruleName : _worldRule.ruleName;
        // The points are drawn before the box, and each reaches 8 pixels into the node's rect, so
        // the box is painted over that overlap.
        inPoint.Draw();
        outPoint.Draw();
        GUI.Box(rect, title, style);
    }

    public bool ProcessEvents(Event e)
    {
        switch (e.type)
        {
            case EventType.KeyDown:
                // Keys edit the name only while the node is selected, and the event is consumed
                // below.
                if (isSelected)
                {
                    if (_roomRule != null)
                    {
                        // The rule is found by reference. If it is not in the ruleset, index stays
                        // 0 and the first rule's name is edited instead.
                        int index = 0;
                        for (int i = 0; i < _roomGenerator.ruleset.Length; i++)
                        {
                            if (_roomGenerator.ruleset[i] == _roomRule)
                            {
                                index = i;
                                break;
                            }
                        }

                        Debug.Log(e.keyCode);
                        // KeyDown events that carry only a typed character have no key code, so
                        // they are skipped.
                        if (e.keyCode != KeyCode.None)
                        {
                            if (e.keyCode == KeyCode.Return)
                            {
                                isSelected = false;
                            }
                            else if (e.keyCode == KeyCode.Backspace)
                            {
                                // Backspace drops the last character, and an empty name is left as
                                // it is.
                                if (_roomGenerator.ruleset[index].ruleName.Length != 0)
                                {
                                    _roomGenerator.ruleset[index].ruleName = _roomGenerator.ruleset[index].ruleName.Substring(0, _roomGenerator.ruleset[index].ruleName.Length - 1);
                                }
                            }
                            else if (e.keyCode.ToString().Length == 1)
                            {
                                // This is reached only for one-character key names, which in
                                // KeyCode are the letters A to Z. Digits are named Alpha0 and up,
                                // so names gain only upper-case letters.
                                _roomGenerator.ruleset[index].ruleName = _roomGenerator.ruleset[index].ruleName + e.keyCode.ToString();
                            }
                        }
                    }
                    // This check is separate from the room branch. Because each constructor sets
                    // only one of the two rules, only one branch runs.
                    if (_worldRule != null)
                    {
                        // This repeats the room branch's lookup and editing against the world
                        // ruleset.
                        int index = 0;
                        for (int i = 0; i < _worldGenerator.ruleset.Length; i++)
                        {
                            if (_worldGenerator.ruleset[i] == _worldRule)
                            {
                                index = i;
                                break;
                            }
                        }

                        Debug.Log(e.keyCode);
                        if (e.keyCode != KeyCode.None)
                        {
                            if (e.keyCode == KeyCode.Return)
                            {
                                isSelected = false;
                            }
                            else if (e.keyCode == KeyCode.Backspace)
                            {
                                if (_worldGenerator.ruleset[index].ruleName.Length != 0)
                                {
                                    _worldGenerator.ruleset[index].ruleName = _worldGenerator.ruleset[index].ruleName.Substring(0, _worldGenerator.ruleset[index].ruleName.Length - 1);
                                }
                            }
                            else if (e.keyCode.ToString().Length == 1)
                            {
                                _worldGenerator.ruleset[index].ruleName = _worldGenerator.ruleset[index].ruleName + e.keyCode.ToString();
                            }
                        }
                    }
                    // This consumes Event.current rather than e, which is the same event when the
                    // caller passes the current one in.
                    Event.current.Use();
                }
                break;
            case EventType.MouseDown:
                // A left click inside selects the node and starts a drag, and a left click outside
                // deselects it. When every node gets the event, this leaves at most one node
                // selected.
                if (e.button == 0)
                {
                    if (rect.Contains(e.mousePosition))
                    {
                        isDragged = true;
                        GUI.changed = true;
                        isSelected = true;
                        style = selectedNodeStyle;
                    }
                    else
                    {
                        GUI.changed = true;
                        isSelected = false;
                        style = defaultNodeStyle;
                    }
                }

                // Right click opens the menu only over a node that an earlier left click selected,
                // because button 1 never selects.
                if (e.button == 1 && isSelected && rect.Contains(e.mousePosition))
                {
                    ProcessContextMenu();
                    e.Use();
                }
                break;

            case EventType.MouseUp:
                // Any mouse-up ends the drag, wherever the pointer is.
                isDragged = false;
                break;

            case EventType.MouseDrag:
                // Moves the node by this event's mouse delta and consumes the event. This is the
                // only path that returns true.
                if (e.button == 0 && isDragged)
                {
                    Drag(e.delta);
                    e.Use();
                    return true;
                }
                break;
        }

        return false;
    }

    private void ProcessContextMenu()
    {
        GenericMenu menu = new GenericMenu();
        // The menu item calls OnClickRemoveNode, which passes this node to the owner's removal
        // callback.
        menu.AddItem(new GUIContent("Remove node"), false, OnClickRemoveNode);
        menu.ShowAsContext();
    }

    private void OnClickRemoveNode()
    {
        if (OnRemoveNode != null)
            OnRemoveNode(this);
    }
}
