// A small working replacement of the iTween tweening library: only ScaleTo with the keys that gameplay.cs
// passes and a linear ease. Like the library, it runs as a component on the tweened object, one frame at a time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear
    }

    Vector3 from, to;
    float duration, elapsed;
    bool ignoreTimeScale;
    Hashtable args;

    public static Hashtable Hash(params object[] keysAndValues)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            hash[keysAndValues[i]] = keysAndValues[i + 1];
        }
        return hash;
    }

    // Scales target to the given axes over "time" seconds; a new tween on the same object replaces the old.
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        Vector3 scale = target.transform.localScale;
        tween.from = scale;
        tween.to = new Vector3(Axis(args, "x", scale.x), Axis(args, "y", scale.y), Axis(args, "z", scale.z));
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1;
        tween.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
        tween.elapsed = 0;
        tween.args = args;
    }

    static float Axis(Hashtable args, string key, float current)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : current;
    }

    void Update()
    {
        if (args == null)
        {
            return;
        }
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float progress = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
        transform.localScale = Vector3.Lerp(from, to, progress);
        if (progress < 1)
        {
            return;
        }
        Hashtable done = args;
        args = null;
        if (done.ContainsKey("oncomplete"))
        {
            GameObject receiver = (GameObject)(done["oncompletetarget"] ?? gameObject);
            receiver.SendMessage((string)done["oncomplete"], done["oncompleteparams"]);
        }
    }
}
