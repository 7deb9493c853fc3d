// Stand-in for Unity's EventSystem and input modules (uGUI package): the host-side calls that
// deliver pointer, selection, typing and sliding to a named UI object, as a user would.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static bool PointerEnter(string name) =>
            Send<IPointerEnterHandler>(name, true, (h, e) => h.OnPointerEnter((PointerEventData)e));
        public static bool PointerExit(string name) =>
            Send<IPointerExitHandler>(name, true, (h, e) => h.OnPointerExit((PointerEventData)e));
        public static bool Click(string name) =>
            Send<IPointerClickHandler>(name, true, (h, e) => h.OnPointerClick((PointerEventData)e));
        public static bool Select(string name) =>
            Send<ISelectHandler>(name, false, (h, e) => h.OnSelect(e));
        public static bool Deselect(string name) =>
            Send<IDeselectHandler>(name, false, (h, e) => h.OnDeselect(e));

        // Types the whole text into the field (onValueChanged if it changed), then submits it.
        public static bool Type(string name, string text)
        {
            TMP_InputField field = Find(name)?.GetComponent<TMP_InputField>();
            if (field == null)
            {
                return false;
            }
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        public static bool Slide(string name, float value)
        {
            Slider slider = Find(name)?.GetComponent<Slider>();
            if (slider == null)
            {
                return false;
            }
            slider.value = value;
            return true;
        }

        // Pointer events go from the object up to the first ancestor with a handler; selection
        // events go to the object itself, as EventSystem.SetSelectedGameObject sends them. Every
        // enabled handler there is called (an EventTrigger counts even without an entry for the
        // event, as in Unity).
        private static bool Send<T>(string name, bool pointer, Action<T, BaseEventData> call) where T : class
        {
            GameObject target = Find(name);
            if (target == null)
            {
                return false;
            }
            BaseEventData data = pointer ? new PointerEventData() : new BaseEventData();
            data.selectedObject = target;
            for (Transform t = target.transform; t != null; t = pointer ? t.parent : null)
            {
                List<T> handlers = t.GetComponents<T>().Where(h => h is Behaviour b && b.enabled).ToList();
                handlers.ForEach(h => call(h, data));
                if (handlers.Count > 0)
                {
                    break;
                }
            }
            return true;
        }
    }
}
