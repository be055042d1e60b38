/*
 * Reads commands from standard input and plays them against the game. Main fills the build
 * settings through Scenes.Setup, loads build index 0 and runs one frame so that its behaviours
 * have had Awake and Start. It then hands each line to Run until input ends or
 * Application.quitting fires. Run splits a line into at most three words and either acts on the
 * scene, prints it, or passes the first word to Click, which calls the public method of that name
 * on the first active behaviour that declares it. A failed command prints its message and the loop
 * goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine player's part: starts the game on build index 0, then passes on what the player
/// types, one command a line, until the input ends or the game quits.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Scenes.Setup();
        bool quit = false;
        // The flag is checked before the next line is read, so a quit takes effect after the
        // command that caused it.
        Application.quitting += () => quit = true;
        EnginePlayer.LoadScene(0);
        EnginePlayer.Frame();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Click reaches game code through MethodInfo.Invoke, which wraps what the game throws
            // in a TargetInvocationException; the inner exception holds the game's own message.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
    }

    /// <summary>Runs one typed command; anything that is not a command below is a button click.</summary>
    public static void Run(string line)
    {
        // At most three pieces, so the last one keeps its spaces: "type inputPlate0 34 ABC 12"
        // gives "type", "inputPlate0" and "34 ABC 12".
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Throws with the command's name when a word is missing, e.g. "wait" alone gives "wait
        // needs an argument".
        string Argument(int i) => i < words.Length ? words[i] : throw new ArgumentException(words[0] + " needs " + (i == 1 ? "an argument" : "two arguments"));
        // Invariant culture, so "0.5" parses the same whatever the process locale is.
        float Number(int i) => float.Parse(Argument(i), CultureInfo.InvariantCulture);
        var car = RCC_SceneManager.Instance.activePlayerVehicle;
        switch (words[0])
        {
            case "wait":
                EnginePlayer.Run(Number(1));
                break;
            case "drive":
                car.speed = Number(1);
                car.driftAngle = Number(2);
                // A zero angle counts as not drifting: "drive 80 0" sets speed 80 and driftingNow
                // false, while "drive 80 25" sets it true.
                car.driftingNow = car.driftAngle != 0f;
                break;
            case "collect":
                var point = GameObject.FindGameObjectWithTag("DriftPoint") ?? throw new InvalidOperationException("no drift point left");
                // No physics runs, so the trigger is sent by hand with the active car's collider;
                // the frame after it lets Update and coroutines react to the collected point.
                point.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
                EnginePlayer.Frame();
                break;
            case "slider":
                var slider = Visible(Argument(1)).GetComponent<Slider>();
                slider.value = Number(2);
                // Writing value does not call the callback, so it is called here, as moving the
                // slider would.
                slider.onValueChanged?.Invoke();
                break;
            case "type":
                // With no third word the field is emptied.
                Visible(Argument(1)).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "show":
                Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
                // Active objects in load order, each with what Shows finds on it; an object with
                // nothing to show prints its name alone.
                foreach (var go in EnginePlayer.objects.Where(o => o.activeInHierarchy))
                {
                    var shows = go.GetComponents<Component>().Select(Shows).Where(s => s != null).ToList();
                    Console.WriteLine(go.name + (shows.Count > 0 ? ": " + string.Join(", ", shows) : ""));
                }
                break;
            default:
                // The argument is everything after the first space, so it may hold spaces;
                // "SelectPanel 3" calls SelectPanel with "3".
                Click(words[0], words.Length > 1 ? line.Trim().Split(' ', 2)[1] : null);
                break;
        }
    }

    static GameObject Visible(string name) => GameObject.Find(name) ?? throw new ArgumentException(name + " is not on the screen");

    /// <summary>A button click: the public method of that name on a behaviour of the loaded scene, with the argument the button passes.</summary>
    static void Click(string method, string argument)
    {
        foreach (var behaviour in EnginePlayer.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()))
        {
            // DeclaredOnly leaves out inherited methods, so a name such as StartCoroutine from
            // MonoBehaviour is never treated as a button.
            var m = behaviour.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (m == null) continue;
            var parameters = m.GetParameters();
            // The text is converted to the first parameter's type, e.g. "3" to int 3; a method
            // without parameters gets no argument.
            m.Invoke(behaviour, parameters.Length == 0 ? null : new[] { Convert.ChangeType(argument ?? throw new ArgumentException(method + " needs an argument"), parameters[0].ParameterType, CultureInfo.InvariantCulture) });
            EnginePlayer.Frame();
            // Only the first behaviour, in object order, that declares the method is called.
            return;
        }
        throw new ArgumentException("no button calls " + method);
    }

    /// <summary>
    /// Null for components with nothing worth printing, which Run drops; an AudioSource shows only
    /// once it has been played, and a Renderer only its first material.
    /// </summary>
    static string Shows(Component c) => c switch
    {
        Text t => "\"" + t.text + "\"",
        TextMesh t => "\"" + t.text + "\"",
        InputField f => "input \"" + f.text + "\"",
        Slider s => "slider " + s.value.ToString(CultureInfo.InvariantCulture),
        Renderer r => "material " + r.materials[0].name,
        AudioSource a => a.plays > 0 ? "played " + a.plays : null,
        RCC_CarControllerV3 car => FormattableString.Invariant($"wheel {car.wheel?.name}, suspension {car.frontSuspensionTargetPos:0.##}/{car.rearSuspensionTargetPos:0.##}, camber {car.frontCamber:0.##}/{car.rearCamber:0.##}, speed {car.speed}, angle {car.driftAngle}"),
        _ => null,
    };
}
