using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient
{
    /// <summary>
    /// The GM panel (UtilityNode.gm): each row is named after a GM class (GMPlayer, GMSubIsland ...) and holds a
    /// toggle per static switch and a button per command of that class, each named after its field or method.
    /// </summary>
    public class GMPanel : MonoBehaviour
    {
        private void Awake()
        {
            foreach (Transform row in transform)
            {
                Type type = typeof(GMPanel).Assembly.GetType("GameClient." + row.name);
                if (type == null)
                {
                    continue;
                }
                foreach (Transform item in row)
                {
                    FieldInfo field = type.GetField(item.name, BindingFlags.Public | BindingFlags.Static);
                    MethodInfo method = type.GetMethod(item.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    var toggle = item.GetComponent<Toggle>();
                    var button = item.GetComponent<Button>();
                    if (field != null && toggle != null)
                    {
                        toggle.isOn = (bool)field.GetValue(null);
                        toggle.onValueChanged.AddListener(on => field.SetValue(null, on));
                    }
                    else if (method != null && button != null)
                    {
                        button.onClick.AddListener(() => method.Invoke(Activator.CreateInstance(type), null));
                    }
                }
            }
        }
    }
}
