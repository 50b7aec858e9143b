/*
 * The host's frame loop and input: builds the game's scene, keeps PlayerPrefs in a file in the
 * working folder and reads one command a line from standard input.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using KWCore.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text commands. Each command turns into Host input followed by one
/// Host.Frame, or into a report of the live objects.
/// </summary>
public static class Program
{
    public const string PREFS_FILE = "playerprefs.txt";
    /// <summary>
    /// Printed at start, after any caught input error and for any unknown command.
    /// </summary>
    private const string USAGE = "commands: wait S | tap | hold X | release | key K | press Type.Method [arg] | pause | resume | show | quit";

    public static void Main(string[] args)
    {
        Launch(PREFS_FILE);
        Console.WriteLine("The game is running. " + USAGE);
        string line;
        // Runs until standard input ends or quit makes Execute return null.
        while ((line = Console.ReadLine()) != null)
        {
            string output;
            // Only the exceptions bad input can raise are caught here, from parsing, indexing,
            // enum lookup or conversion. Anything else ends the program.
            try
            {
                output = Execute(line);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
            {
                output = e.Message + "\n" + USAGE + "\n";
            }
            if (output == null)
            {
                break;
            }
            Console.Write(output);
        }
        // Saved after the loop, so prefs are written both on quit and at the end of input.
        PlayerPrefs.Save();
    }

    public static void Launch(string prefsFile)
    {
        // The order matters: reset Host, point PlayerPrefs at the file, build the scene, then run
        // one frame so the scene starts.
        Host.Reset();
        Host.SetPlayerPrefsFile(prefsFile);
        GameScene.Build();
        Host.Frame();
    }

    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            // A blank line prints nothing and advances no frame.
            return string.Empty;
        }
        // x is parsed for every command, even "key esc", where it harmlessly becomes 0. "tap 200"
        // gives 200; a bare "tap" gives half the screen width.
        float x = words.Length > 1 ? ParseFloat(words[1]) : UnityEngine.Screen.width / 2f;
        switch (words[0])
        {
            case "wait":
                Host.RunSeconds(x);
                // wait returns here and skips the extra Host.Frame the other actions get.
                return string.Empty;
            case "tap":
                Host.Tap(x);
                break;
            case "hold":
                Host.Hold(x);
                break;
            case "release":
                Host.Release();
                break;
            case "key":
                // A missing key name throws IndexOutOfRangeException and an unknown one throws
                // ArgumentException; Main reports both. The match ignores case.
                Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "press":
                string error = Press(words[1], words.Skip(2).ToArray());
                if (error != null)
                {
                    // A failed lookup returns before the frame. A successful call falls through to
                    // run one.
                    return error + "\n";
                }
                break;
            case "pause":
            case "resume":
                Host.SendApplicationPause(words[0] == "pause");
                break;
            case "show":
                return Show();
            case "quit":
                return null;
            default:
                return USAGE + "\n";
        }
        // Each action command is followed by exactly one frame, so its effect shows in the next
        // show.
        Host.Frame();
        return string.Empty;
    }

    private static float ParseFloat(string word)
    {
        float value;
        // Text that is not an invariant-culture number becomes 0 rather than an error.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }

    /// <summary>
    /// Calls Type.Method by name and returns an error text, or null once the method has been
    /// invoked.
    /// </summary>
    private static string Press(string target, string[] arguments)
    {
        string[] names = target.Split('.');
        if (names.Length != 2)
        {
            return "press takes Type.Method";
        }
        // The first active MonoBehaviour whose short type name matches is used as the target.
        object instance = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == names[0]);
        // The fallback looks the name up in GameManager's assembly. names[0] has no dot, so only
        // types outside any namespace are found this way.
        Type type = instance != null ? instance.GetType() : typeof(GameManager).Assembly.GetType(names[0]);
        // An instance target searches public instance methods; a type-only target searches public
        // static ones.
        BindingFlags flags = BindingFlags.Public | (instance != null ? BindingFlags.Instance : BindingFlags.Static);
        // The first public method with the name is taken, so among overloads the pick follows
        // GetMethods' order.
        MethodInfo method = type == null ? null : type.GetMethods(flags).FirstOrDefault(m => m.Name == names[1]);
        if (method == null)
        {
            return "nothing active answers " + target;
        }
        ParameterInfo[] parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            Type parameterType = parameters[i].ParameterType;
            if (i < arguments.Length)
            {
                // Enum arguments parse case-insensitively; others convert with the invariant
                // culture. Extra arguments are ignored.
                values[i] = parameterType.IsEnum ? Enum.Parse(parameterType, arguments[i], true) : Convert.ChangeType(arguments[i], parameterType, CultureInfo.InvariantCulture);
            }
            else
            {
                // A missing argument takes its declared default, or else zero for value types and
                // null for others.
                values[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : (parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null);
            }
        }
        // The button is the target's own, or the first one on its direct children; deeper children
        // are not searched. Static calls have none.
        Button button = instance is Component component ? component.GetComponent<Button>() ?? OwnButton(component.transform) : null;
        if (button != null && !button.interactable)
        {
            return target + ": the button is disabled";
        }
        try
        {
            method.Invoke(instance, values);
        }
        catch (TargetInvocationException e)
        {
            // An exception thrown inside the method is logged and still counts as success, so the
            // frame runs.
            Debug.LogError(e.InnerException);
        }
        return null;
    }

    private static Button OwnButton(Transform transform)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Button button = transform.GetChild(i).GetComponent<Button>();
            if (button != null)
            {
                return button;
            }
        }
        return null;
    }

    private static string Show()
    {
        var text = new StringBuilder();
        // Lists active objects by kind: screens, popups, texts, buttons, animator states, the
        // rider, ramps, boost lines and the time scale.
        text.AppendLine("screen: " + string.Join(", ", Active<UI.Screen>().Select(Name)));
        text.AppendLine("popups: " + string.Join(", ", Active<PopUpBase>().Select(Name)));
        foreach (Text label in Active<Text>())
        {
            text.AppendLine("text " + Path(label) + ": " + label.text);
        }
        foreach (TMP_Text label in Active<TMP_Text>())
        {
            text.AppendLine("text " + Path(label) + ": " + label.text);
        }
        foreach (Button button in Active<Button>())
        {
            text.AppendLine("button " + Path(button) + ": " + (button.interactable ? "enabled" : "disabled"));
        }
        foreach (Animator animator in Active<Animator>())
        {
            // Queries layers 0 and 1, drops null states and prints "-" when neither layer gives
            // one.
            string layers = string.Join(", ", Enumerable.Range(0, 2).Select(l => Host.GetAnimatorState(animator, l)).Where(s => s != null));
            text.AppendLine("animator " + Path(animator) + ": " + (layers.Length > 0 ? layers : "-"));
        }
        PlayerCharacter rider = UnityEngine.Object.FindObjectOfType<PlayerCharacter>();
        if (rider != null)
        {
            text.AppendLine("rider: " + rider.GetCharacterState() + " at " + rider.transform.position);
        }
        foreach (BoxCollider ramp in Active<BoxCollider>().Where(c => c.CompareTag("Ramp")))
        {
            // Prints the ramp prefab's name, the tagged shape's parent, with its world X scale to
            // two decimals.
            text.AppendLine("ramp: " + Name(ramp.transform.parent) + " scale " + ramp.transform.lossyScale.x.ToString("0.00", CultureInfo.InvariantCulture));
        }
        // Boost line Z values are sorted ascending, so the order does not depend on what
        // FindObjectsOfType returns.
        text.AppendLine("boost lines z: " + string.Join(", ", Active<BoostLine>().Select(b => b.transform.position.z).OrderBy(z => z).Select(z => z.ToString("0.00", CultureInfo.InvariantCulture))));
        text.AppendLine("time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        return text.ToString();
    }

    private static T[] Active<T>() where T : Component
    {
        // Reversed from FindObjectsOfType's order before being listed.
        return UnityEngine.Object.FindObjectsOfType<T>().Reverse().ToArray();
    }

    private static string Name(Component component)
    {
        // Strips the "(Clone)" suffix Unity adds to instantiated objects, so clones print under
        // their prefab names.
        return component.name.Replace("(Clone)", string.Empty);
    }

    private static string Path(Component component)
    {
        Transform parent = component.transform.parent;
        // Gives "parent/name", or just the name for a root object.
        return (parent != null ? parent.name.Replace("(Clone)", string.Empty) + "/" : string.Empty) + Name(component);
    }
}
