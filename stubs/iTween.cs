// Stand-in for the iTween tweening script (not the script): ScaleTo and MoveTo as the game calls
// them. A tween is a script on its target that runs over "time" seconds of frames, then sends
// "onComplete" to "onCompleteTarget" (the target itself when none is given). A new tween of the
// same kind on an object replaces the running one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
  string _kind;
  Vector3 _from;
  Vector3 _to;
  bool _isLocal;
  float _time;
  float _elapsed;
  bool _begun;
  bool _stopped;
  string _onComplete;
  GameObject _onCompleteTarget;

  /// <summary>
  /// Pairs of key and value; keys are read without regard to case.
  /// </summary>
  public static Hashtable Hash(params object[] args)
  {
    Hashtable hash = new Hashtable();
    for (int i = 0; i + 1 < args.Length; i += 2)
      hash[((string)args[i]).ToLowerInvariant()] = args[i + 1];
    return hash;
  }

  public static void ScaleTo(GameObject target, Hashtable args)
  {
    Launch(target, "scale", (Vector3)args["scale"], true, args);
  }

  public static void MoveTo(GameObject target, Hashtable args)
  {
    Launch(target, "move", (Vector3)args["position"], args.ContainsKey("islocal") && (bool)args["islocal"], args);
  }

  static void Launch(GameObject target, string kind, Vector3 to, bool isLocal, Hashtable args)
  {
    foreach (Component c in target._components.ToArray())
    {
      iTween running = c as iTween;
      if (running != null && running._kind == kind && !running._stopped)
      {
        running._stopped = true;
        Destroy(running);
      }
    }
    iTween tween = target.AddComponent<iTween>();
    tween._kind = kind;
    tween._to = to;
    tween._isLocal = isLocal;
    tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
    tween._onComplete = args["oncomplete"] as string;
    tween._onCompleteTarget = args["oncompletetarget"] as GameObject;
  }

  Vector3 Current
  {
    get
    {
      if (_kind == "scale")
        return transform.localScale;
      return _isLocal ? transform.localPosition : transform.position;
    }
    set
    {
      if (_kind == "scale")
        transform.localScale = value;
      else if (_isLocal)
        transform.localPosition = value;
      else
        transform.position = value;
    }
  }

  void Update()
  {
    if (_stopped)
      return;
    if (!_begun)
    {
      _from = Current;
      _begun = true;
    }
    _elapsed += Time.deltaTime;
    float t = _time <= 0 ? 1f : Math.Min(1f, _elapsed / _time);
    Current = Vector3.Lerp(_from, _to, t);
    if (t < 1f)
      return;
    _stopped = true;
    Destroy(this);
    if (_onComplete != null)
      (_onCompleteTarget != null ? _onCompleteTarget : gameObject).SendMessage(_onComplete);
  }
}
