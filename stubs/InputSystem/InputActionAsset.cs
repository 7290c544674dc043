// Stand-in for the Input System's InputActionAsset, written so that the game's code runs here.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private static readonly string[] partNames = { "up", "down", "left", "right" };
        private readonly List<InputActionMap> maps = new List<InputActionMap>();
        private string json;

        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            asset.json = json;
            using JsonDocument document = JsonDocument.Parse(json);
            JsonElement root = document.RootElement;
            asset.name = ReadString(root, "name");
            foreach (JsonElement mapJson in root.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap(ReadString(mapJson, "name"));
                asset.maps.Add(map);
                foreach (JsonElement actionJson in mapJson.GetProperty("actions").EnumerateArray())
                {
                    map.actions.Add(new InputAction(ReadString(actionJson, "name")));
                }
                // Parts follow their composite, so the composite being filled is remembered.
                InputControl[] composite = null;
                foreach (JsonElement bindingJson in mapJson.GetProperty("bindings").EnumerateArray())
                {
                    // Only a binding's action, path, name and composite flags are read. Its
                    // processors and interactions are ignored here, though the Input System
                    // applies them.
                    InputAction action = map.FindAction(ReadString(bindingJson, "action"), true);
                    string path = ReadString(bindingJson, "path");
                    // Only a 2DVector composite is built. Any other composite is dropped with its
                    // parts, unlike the Input System, which also builds composites such as 1DAxis.
                    if (ReadBool(bindingJson, "isComposite"))
                    {
                        composite = path == "2DVector" ? new InputControl[4] : null;
                        if (composite != null)
                        {
                            action.bindings.Add(composite);
                        }
                    }
                    else if (ReadBool(bindingJson, "isPartOfComposite"))
                    {
                        int part = Array.IndexOf(partNames, ReadString(bindingJson, "name"));
                        List<InputControl> controls = InputDriver.Resolve(path);
                        if (composite != null && part >= 0 && controls.Count > 0)
                        {
                            composite[part] = controls[0];
                        }
                    }
                    else
                    {
                        composite = null;
                        foreach (InputControl control in InputDriver.Resolve(path))
                        {
                            action.bindings.Add(new[] { control });
                        }
                    }
                }
            }
            return asset;
        }

        public InputActionMap FindActionMap(string name, bool throwIfNotFound = false)
        {
            InputActionMap found = maps.Find(map => string.Equals(map.name, name, StringComparison.OrdinalIgnoreCase));
            if (found == null && throwIfNotFound)
            {
                throw new ArgumentException("No action map " + name + " in " + this.name, nameof(name));
            }
            return found;
        }

        // A copy parses the JSON again so that it has its own maps and actions.
        internal override Object Copy()
        {
            InputActionAsset copy = FromJson(json);
            copy.name = name;
            return copy;
        }

        private static string ReadString(JsonElement element, string property)
        {
            return element.TryGetProperty(property, out JsonElement value) ? value.GetString() : null;
        }

        private static bool ReadBool(JsonElement element, string property)
        {
            return element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.True;
        }
    }
}
