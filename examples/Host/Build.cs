// Host helpers the scene builders use: objects, serialized fields, and the wiring of handlers.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Build
    {
        /// <summary>
        /// DeclaredOnly limits each lookup to one type, so Set can walk the inheritance chain
        /// itself and find private members that base classes declare.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Builds a named object, parents it if a parent is given, and adds the listed components
        /// in order; with no types given it adds only what a new GameObject has by default.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // Passing false keeps the new object's local position, rotation and scale as they
                // are, rather than adjusting them to keep its world pose under the parent.
                go.transform.SetParent(parent, false);
            }
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        // Sets a field (public or not, declared on the type or a base type), else a writable property.
        public static void Set(object target, string field, object value)
        {
            // Starts at the most derived type, so a member declared there wins over a same-named
            // one in a base class.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo f = type.GetField(field, Members);
                // At each level a field is tried before a property; a property without a setter is
                // skipped and the search goes on to the base type.
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
                PropertyInfo p = type.GetProperty(field, Members);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, value);
                    return;
                }
            }
            // Reached only when no type in the chain has a field or writable property of that
            // name. Callers in the scene builders then fail at build time instead of leaving a
            // reference unset.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static Button Button(GameObject go, Object target, string method)
        {
            // Goes through the private overload, so a second call on the same object adds another
            // persistent listener to the existing Button.
            Button button = Button(go);
            button.onClick.AddPersistentListener(target, method);
            return button;
        }

        // A handler that takes one argument fixed in the scene (as Unity's inspector allows).
        public static Button Button(GameObject go, Object target, string method, object argument)
        {
            Button button = Button(go);
            button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        /// <summary>
        /// Reuses a Button already on the object, or adds one, so each object keeps a single Button
        /// however many handlers are wired to it.
        /// </summary>
        static Button Button(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            return button != null ? button : go.AddComponent<Button>();
        }

        public static void Trigger(GameObject go, EventTriggerType type, Object target, string method)
        {
            // Reuses one EventTrigger for each object. Each call appends a new entry, so two calls
            // with the same event type give two entries.
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<EventTrigger>();
            }
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddPersistentListener(target, method);
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Only the default value is filled in, so the reference resolves to `value` when no
        /// resolver supplies another object.
        /// </summary>
        public static ExposedReference<T> Ref<T>(T value) where T : Object
        {
            ExposedReference<T> reference = new ExposedReference<T>();
            reference.defaultValue = value;
            return reference;
        }

        public static Sprite Sprite(string name)
        {
            // A bare sprite that carries only a name. Commands.Show prints sprite names, so this
            // is enough to tell which sprite a script assigned.
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }

        public static Sprite[] Sprites(params string[] names)
        {
            // The sprites keep the order of the names, which matters to arrays that scripts index
            // by position.
            return Array.ConvertAll(names, Sprite);
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            Text t = Go(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent, float alpha = 1f)
        {
            Image image = Go(name, parent).AddComponent<Image>();
            // White at the given alpha, so Show reports that alpha for an image without a
            // CanvasGroup.
            image.color = new Color(1f, 1f, 1f, alpha);
            return image;
        }

        public static CanvasGroup Group(string name, Transform parent, float alpha = 1f, bool active = true)
        {
            CanvasGroup group = Go(name, parent).AddComponent<CanvasGroup>();
            group.alpha = alpha;
            // The object can start inactive while its alpha is still set, ready for when a script
            // shows it.
            group.gameObject.SetActive(active);
            return group;
        }

        // The modal alert panel every menu scene holds (AlertManager with its three button layouts).
        public static AlertManager Alert(Transform parent = null)
        {
            // The panel's background starts fully transparent and inactive.
            GameObject root = Go("AlertManager", parent, typeof(Canvas));
            AlertManager alert = root.AddComponent<AlertManager>();
            CanvasGroup bg = Group("BG", root.transform, 0f, false);
            Transform contents = Go("Contents", bg.transform).transform;
            Set(alert, "bg", bg.transform);
            Set(alert, "contents", contents);
            Set(alert, "titleText", Text("Title", contents));
            Set(alert, "noticeText", Text("Notice", contents));

            GameObject selectable = Go("Selectable", contents);
            // Both choices call OnResult and differ only in their fixed argument: true for
            // Positive, false for Negative.
            Button(Go("Positive", selectable.transform), alert, "OnResult", true);
            Button(Go("Negative", selectable.transform), alert, "OnResult", false);
            // GetChild relies on creation order: Positive was created first under Selectable, so
            // it is child 0 and Negative is child 1. Each label is a child of its button.
            Set(alert, "positiveButtonText", Text("Text", selectable.transform.GetChild(0)));
            Set(alert, "negativeButtonText", Text("Text", selectable.transform.GetChild(1)));

            GameObject confirm = Go("Confirm", contents);
            Button(Go("OK", confirm.transform), alert, "OnResult", true);
            Set(alert, "confirmButtonText", Text("Text", confirm.transform.GetChild(0)));

            GameObject input = Go("TextInput", contents);
            GameObject field = Go("InputField", input.transform);
            InputField inputField = field.AddComponent<InputField>();
            Set(alert, "inputField", inputField);
            Set(alert, "inputPlaceholderNotice", Text("Placeholder", field.transform));
            // The input layout reports through OnInputResult instead of OnResult, with true for OK
            // and false for Cancel.
            Button(Go("OK", input.transform), alert, "OnInputResult", true);
            Button(Go("Cancel", input.transform), alert, "OnInputResult", false);

            Set(alert, "selectableButton", selectable);
            Set(alert, "confirmationButton", confirm);
            Set(alert, "inputTextButton", input);
            // All three layouts start hidden; showing the right one is left to AlertManager.
            selectable.SetActive(false);
            confirm.SetActive(false);
            input.SetActive(false);
            return alert;
        }
    }
}
