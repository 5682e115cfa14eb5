/*
 * Open stores the clicked component and calls Load, which builds a node for each rule and then a
 * connection for each next rule whose nextName matches a node title. OnGUI draws nodes and
 * connections, passes input events to the nodes and copies moved positions back into the rules.
 * Clicking an out point and then another node's in point appends a next rule. Removing a node
 * deletes its rule and every next rule that names it. The static helpers act on whichever rule
 * type a node holds.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Graph editor over the ruleset of a RoomGeneratorRule or WorldGeneratorRule: a node per rule at its
/// nodePos, a connection per next rule. Opened from the component's context menu.
/// </summary>
public class RuleGraphEditor : EditorWindow
{
    RoomGeneratorRule _roomGenerator;
    WorldGeneratorRule _worldGenerator;
    List<Node> nodes = new List<Node>();
    List<Connection> connections = new List<Connection>();
    GUIStyle nodeStyle, selectedNodeStyle, inPointStyle, outPointStyle;
    ConnectionPoint selectedOutPoint;

    [MenuItem("CONTEXT/RoomGeneratorRule/Edit Rule Graph")]
    [MenuItem("CONTEXT/WorldGeneratorRule/Edit Rule Graph")]
    public static void Open(MenuCommand command)
    {
        RuleGraphEditor window = GetWindow<RuleGraphEditor>();
        window.titleContent = new GUIContent("Rule Graph");
        // The cast to the other type yields null, so only the field matching the clicked component
        // is set.
        window._roomGenerator = command.context as RoomGeneratorRule;
        window._worldGenerator = command.context as WorldGeneratorRule;
        window.Load();
    }

    void OnEnable()
    {
        nodeStyle = new GUIStyle();
        selectedNodeStyle = new GUIStyle();
        selectedNodeStyle.fontStyle = FontStyle.Bold;
        inPointStyle = new GUIStyle();
        outPointStyle = new GUIStyle();
    }

    void Load()
    {
        // Cleared first so reopening the window does not duplicate nodes or connections.
        nodes.Clear();
        connections.Clear();
        selectedOutPoint = null;
        if (_roomGenerator != null)
            foreach (RoomGeneratorRule.RoomGenRule rule in _roomGenerator.ruleset)
                nodes.Add(new Node(rule.nodePos, rule, rule.ruleName, 200f, 50f, nodeStyle, selectedNodeStyle, inPointStyle, outPointStyle, OnClickInPoint, OnClickOutPoint, OnClickRemoveNode, _roomGenerator));
        if (_worldGenerator != null)
            foreach (WorldGeneratorRule.WorldGenRule rule in _worldGenerator.ruleset)
                nodes.Add(new Node(rule.nodePos, rule, rule.ruleName, 200f, 50f, nodeStyle, selectedNodeStyle, inPointStyle, outPointStyle, OnClickInPoint, OnClickOutPoint, OnClickRemoveNode, _worldGenerator));

        // Connections are built only after every node exists, so a next rule can point to any rule
        // in the set.
        foreach (Node from in nodes)
            foreach (NextRule next in NextRules(from) ?? new NextRule[0])
            {
                // Matches by title and takes the first node with that title. A next rule naming no
                // node gets no connection but stays in the ruleset.
                Node to = nodes.Find(n => n.title == next.nextName);
                if (to != null)
                    connections.Add(NewConnection(to.inPoint, from.outPoint, next));
            }
    }

    void OnGUI()
    {
        // Nodes first: they bring their titles up to date, which the connections copy.
        foreach (Node node in nodes.ToArray())
            node.Draw();
        foreach (Connection connection in connections.ToArray())
            connection.Draw();

        Event e = Event.current;
        // Goes from the last node, which is drawn on top, to the first. A node that reports a
        // change has its rect position stored as its rule's nodePos.
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            if (nodes[i].ProcessEvents(e))
            {
                SetNodePos(nodes[i]);
                GUI.changed = true;
            }
        }

        if (GUI.changed)
            Repaint();
    }

    void OnClickOutPoint(ConnectionPoint outPoint)
    {
        selectedOutPoint = outPoint;
    }

    void OnClickInPoint(ConnectionPoint inPoint)
    {
        // Nothing is added without a selected out point or when both points belong to the same
        // node. The selection is cleared in every case.
        if (selectedOutPoint != null && selectedOutPoint.node != inPoint.node)
        {
            NextRule next = new NextRule();
            next.nextName = inPoint.node.title;
            next.probability = 1f;
            // A null nextRules counts as empty. For example, a node with 2 next rules gets a new
            // array of 3 with the new rule at index 2.
            NextRule[] old = NextRules(selectedOutPoint.node) ?? new NextRule[0];
            NextRule[] rules = new NextRule[old.Length + 1];
            old.CopyTo(rules, 0);
            rules[old.Length] = next;
            SetNextRules(selectedOutPoint.node, rules);
            connections.Add(NewConnection(inPoint, selectedOutPoint, next));
        }
        selectedOutPoint = null;
    }

    void OnClickRemoveConnection(Connection connection)
    {
        // The connection has already dropped its next rule from the ruleset.
        connections.Remove(connection);
    }

    void OnClickRemoveNode(Node node)
    {
        // Connections go first, then next rules on other nodes that name this title, then the rule
        // itself from the generator's ruleset.
        connections.RemoveAll(c => c.inPoint.node == node || c.outPoint.node == node);
        nodes.Remove(node);
        foreach (Node other in nodes)
            if (NextRules(other) != null)
                SetNextRules(other, Array.FindAll(NextRules(other), n => n.nextName != node.title));
        if (_roomGenerator != null)
            _roomGenerator.ruleset = Array.FindAll(_roomGenerator.ruleset, r => r != node._roomRule);
        if (_worldGenerator != null)
            _worldGenerator.ruleset = Array.FindAll(_worldGenerator.ruleset, r => r != node._worldRule);
        if (selectedOutPoint != null && selectedOutPoint.node == node)
            selectedOutPoint = null;
    }

    Connection NewConnection(ConnectionPoint inPoint, ConnectionPoint outPoint, NextRule next)
    {
        if (_roomGenerator != null)
            return new Connection(inPoint, outPoint, OnClickRemoveConnection, next, _roomGenerator);
        return new Connection(inPoint, outPoint, OnClickRemoveConnection, next, _worldGenerator);
    }

    static NextRule[] NextRules(Node node)
    {
        // A node without a room rule is taken to hold a world rule.
        return node._roomRule != null ? node._roomRule.nextRules : node._worldRule.nextRules;
    }

    static void SetNextRules(Node node, NextRule[] rules)
    {
        if (node._roomRule != null) node._roomRule.nextRules = rules;
        else node._worldRule.nextRules = rules;
    }

    static void SetNodePos(Node node)
    {
        if (node._roomRule != null) node._roomRule.nodePos = node.rect.position;
        else node._worldRule.nodePos = node.rect.position;
    }
}
