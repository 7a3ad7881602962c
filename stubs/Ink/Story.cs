// Stand-in for the ink runtime (Ink.Runtime: Story, Choice, VariablesState, StoryState); runs a small JSON story format of its own.
//
// The story text passed to `new Story(text)` is this JSON (not ink's compiled format):
//
//   {
//     "variables": { "met_owl": false, "jam_count": 0, "guide": "Liam" },
//     "knots": {
//       "Intro": {
//         "lines": [ ... ],
//         "stitches": { "default": { "lines": [ ... ] }, "later": { "lines": [ ... ] } }
//       }
//     }
//   }
//
// Variables: true/false are bools, whole numbers ints, other numbers floats, strings strings.
// A path is "knot" or "knot.stitch"; "knot" alone runs the knot's lines, or its first stitch when it has none.
// Each entry of "lines" is one of:
//   { "text": "Hello there.", "tags": ["aud=owl_01", "wait=2"] }   a line, with optional tags
//   { "choices": [ { "text": "Yes", "divert": "Intro.later" }, { "text": "No", "lines": [ ... ] } ] }
//        a choice point; a chosen option runs its own "lines" (if any), then goes to its "divert" (if any),
//        else the walk goes on after the choice block; the option's text is not output as a line
//   { "divert": "knot.stitch" }   go there ("END" or "DONE" end the flow)
//   { "set": { "met_owl": true } }   assign declared variables (observers are told of changes)
//   { "end": true }   end the flow
// Any entry or option may carry "if": { "var": value, ... }: it is taken only when every variable equals its value.
// Running past the last entry of a knot or stitch ends the flow.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Ink.Runtime
{
    public class Story
    {
        private class Frame
        {
            public JsonArray lines;
            public int index;
        }

        private readonly JsonObject knots;
        private readonly List<Frame> stack = new List<Frame>();
        /// <summary>
        /// Problems met while running (a set of an undeclared variable, a divert to a missing path,
        /// an unknown entry) are only collected here and never reported or thrown, unlike the ink
        /// runtime, which throws a StoryException at the end of Continue when no onError handler is
        /// set.
        /// </summary>
        private readonly List<string> errors = new List<string>();
        internal string currentPath;

        public VariablesState variablesState { get; private set; }
        public StoryState state { get; private set; }
        public bool canContinue { get; private set; }
        public List<string> currentTags { get; private set; }
        public List<Choice> currentChoices { get; private set; }

        public Story(string json)
        {
            JsonObject root = JsonNode.Parse(json).AsObject();
            knots = root["knots"] as JsonObject ?? new JsonObject();
            variablesState = new VariablesState(root["variables"] as JsonObject);
            state = new StoryState(this);
            ResetState();
        }

        public void ResetState()
        {
            variablesState.Reset();
            stack.Clear();
            errors.Clear();
            currentPath = null;
            canContinue = false;
            currentTags = new List<string>();
            currentChoices = new List<Choice>();
        }

        public void ResetErrors()
        {
            errors.Clear();
        }

        public void ChoosePathString(string path)
        {
            JsonArray lines = FindLines(path);
            if (lines == null)
            {
                throw new ArgumentException("The story has no knot or stitch '" + path + "'.");
            }
            currentChoices = new List<Choice>();
            stack.Clear();
            currentPath = path;
            stack.Add(new Frame { lines = lines });
            // Entries before the first line (sets, diverts, a choice point) run here at once, so
            // variable observers may fire and currentChoices may fill before any Continue; ink
            // only moves its pointer here and runs that content on the next Continue.
            Advance();
        }

        public string Continue()
        {
            if (!canContinue)
            {
                throw new InvalidOperationException("The story can't continue: it waits for a choice or has ended.");
            }
            Frame frame = stack[stack.Count - 1];
            JsonObject line = frame.lines[frame.index].AsObject();
            frame.index++;
            List<string> tags = new List<string>();
            if (line["tags"] is JsonArray tagArray)
            {
                foreach (JsonNode tag in tagArray)
                {
                    tags.Add((string)tag);
                }
            }
            currentTags = tags;
            string text = (string)line["text"];
            Advance();
            return text + "\n";
        }

        public void ChooseChoiceIndex(int index)
        {
            if (index < 0 || index >= currentChoices.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "There is no choice " + index + ".");
            }
            JsonObject option = currentChoices[index].option;
            currentChoices = new List<Choice>();
            if (option["divert"] != null)
            {
                Divert((string)option["divert"]);
            }
            if (option["lines"] is JsonArray lines)
            {
                stack.Add(new Frame { lines = lines });
            }
            // As in ChoosePathString, the entries that follow the choice run now, not during the
            // next Continue as in ink.
            Advance();
        }

        public void ObserveVariable(string variableName, Action<string, object> observer)
        {
            variablesState.Observe(variableName, observer);
        }

        private JsonArray FindLines(string path)
        {
            string[] parts = path.Split('.');
            JsonObject knot = knots[parts[0]] as JsonObject;
            if (knot == null || parts.Length > 2)
            {
                return null;
            }
            JsonObject stitches = knot["stitches"] as JsonObject;
            if (parts.Length == 2)
            {
                return (stitches?[parts[1]] as JsonObject)?["lines"] as JsonArray;
            }
            JsonArray lines = knot["lines"] as JsonArray;
            if ((lines == null || lines.Count == 0) && stitches != null && stitches.Count > 0)
            {
                lines = (stitches[0] as JsonObject)?["lines"] as JsonArray;
            }
            return lines;
        }

        private void Divert(string target)
        {
            stack.Clear();
            if (target == "END" || target == "DONE")
            {
                return;
            }
            JsonArray lines = FindLines(target);
            if (lines == null)
            {
                errors.Add("Divert to a missing knot or stitch '" + target + "'.");
                return;
            }
            currentPath = target;
            stack.Add(new Frame { lines = lines });
        }

        // Runs the entries that are not lines until the next line (canContinue), a choice point or the end.
        private void Advance()
        {
            canContinue = false;
            while (stack.Count > 0)
            {
                Frame frame = stack[stack.Count - 1];
                if (frame.index >= frame.lines.Count)
                {
                    stack.RemoveAt(stack.Count - 1);
                    continue;
                }
                JsonObject entry = frame.lines[frame.index].AsObject();
                if (!Holds(entry["if"] as JsonObject))
                {
                    frame.index++;
                    continue;
                }
                if (entry["text"] != null)
                {
                    canContinue = true;
                    return;
                }
                frame.index++;
                if (entry["choices"] is JsonArray options)
                {
                    List<Choice> choices = new List<Choice>();
                    foreach (JsonNode node in options)
                    {
                        JsonObject option = node.AsObject();
                        if (Holds(option["if"] as JsonObject))
                        {
                            choices.Add(new Choice((string)option["text"], option));
                        }
                    }
                    if (choices.Count > 0)
                    {
                        currentChoices = choices;
                        return;
                    }
                }
                else if (entry["set"] is JsonObject sets)
                {
                    foreach (KeyValuePair<string, JsonNode> pair in sets)
                    {
                        if (variablesState.Has(pair.Key))
                        {
                            variablesState.Assign(pair.Key, ValueOf(pair.Value));
                        }
                        else
                        {
                            errors.Add("Set of the undeclared variable '" + pair.Key + "'.");
                        }
                    }
                }
                else if (entry["divert"] != null)
                {
                    Divert((string)entry["divert"]);
                }
                else if (entry["end"] != null)
                {
                    stack.Clear();
                }
                else
                {
                    errors.Add("Unknown story entry " + entry.ToJsonString() + ".");
                }
            }
        }

        private bool Holds(JsonObject condition)
        {
            if (condition == null)
            {
                return true;
            }
            foreach (KeyValuePair<string, JsonNode> pair in condition)
            {
                if (!variablesState.Has(pair.Key) || !SameValue(variablesState.Raw(pair.Key), ValueOf(pair.Value)))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool SameValue(object a, object b)
        {
            if (a is bool || b is bool || a is string || b is string)
            {
                return Equals(a, b);
            }
            return Convert.ToDouble(a) == Convert.ToDouble(b);
        }

        internal static object ValueOf(JsonNode node)
        {
            switch (node?.GetValueKind())
            {
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.String:
                    return (string)node;
                case JsonValueKind.Number:
                    int whole;
                    if (node.AsValue().TryGetValue(out whole))
                    {
                        return whole;
                    }
                    return (float)node.GetValue<double>();
                default:
                    throw new FormatException("A story value must be a bool, a number or a string, not " + (node == null ? "null" : node.ToJsonString()) + ".");
            }
        }
    }

    public class Choice
    {
        internal readonly JsonObject option;

        public string text { get; private set; }

        internal Choice(string text, JsonObject option)
        {
            this.text = text;
            this.option = option;
        }
    }

    public class VariablesState : IEnumerable<string>
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, object> initial = new Dictionary<string, object>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, Action<string, object>> observers = new Dictionary<string, Action<string, object>>();

        internal VariablesState(JsonObject declared)
        {
            if (declared != null)
            {
                foreach (KeyValuePair<string, JsonNode> pair in declared)
                {
                    names.Add(pair.Key);
                    initial[pair.Key] = Story.ValueOf(pair.Value);
                }
            }
        }

        // A bool reads back as the int 1 or 0, as the game's callers parse it (isBool tells it is a bool).
        public object this[string variableName]
        {
            get
            {
                object value = Raw(variableName);
                return value is bool b ? (b ? 1 : 0) : value;
            }
            set
            {
                if (!Has(variableName))
                {
                    throw new ArgumentException("The variable '" + variableName + "' is not declared in the story.");
                }
                Assign(variableName, value);
            }
        }

        public bool isBool(string variableName)
        {
            return Raw(variableName) is bool;
        }

        internal object Raw(string variableName)
        {
            object value;
            return values.TryGetValue(variableName, out value) ? value : null;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return names.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal bool Has(string variableName)
        {
            return values.ContainsKey(variableName);
        }

        internal void Assign(string variableName, object value)
        {
            object old = values[variableName];
            values[variableName] = value;
            Action<string, object> observer;
            if (!Equals(old, value) && observers.TryGetValue(variableName, out observer))
            {
                observer(variableName, value);
            }
        }

        internal void Observe(string variableName, Action<string, object> observer)
        {
            if (!Has(variableName))
            {
                throw new ArgumentException("Can't observe '" + variableName + "': it is not declared in the story.");
            }
            Action<string, object> existing;
            observers[variableName] = observers.TryGetValue(variableName, out existing) ? existing + observer : observer;
        }

        internal void Reset()
        {
            values.Clear();
            foreach (string name in names)
            {
                values[name] = initial[name];
            }
        }
    }

    public class StoryState
    {
        private readonly Story story;

        internal StoryState(Story story)
        {
            this.story = story;
        }

        /// <summary>
        /// Only the current path, canContinue, the choice texts and the variable values are
        /// written, far less than ink's saved state, which holds the call stack, visit counts and
        /// pending output so that LoadJson can resume from it; this stub has no LoadJson.
        /// </summary>
        public string ToJson()
        {
            JsonObject variables = new JsonObject();
            foreach (string name in story.variablesState)
            {
                object value = story.variablesState.Raw(name);
                if (value is bool b)
                {
                    variables[name] = b;
                }
                else if (value is int i)
                {
                    variables[name] = i;
                }
                else if (value is float f)
                {
                    variables[name] = f;
                }
                else
                {
                    variables[name] = value?.ToString();
                }
            }
            JsonArray choices = new JsonArray();
            foreach (Choice choice in story.currentChoices)
            {
                choices.Add(choice.text);
            }
            JsonObject root = new JsonObject
            {
                ["path"] = story.currentPath,
                ["canContinue"] = story.canContinue,
                ["choices"] = choices,
                ["variables"] = variables
            };
            return root.ToJsonString();
        }
    }
}
