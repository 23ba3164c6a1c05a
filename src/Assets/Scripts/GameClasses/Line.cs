/*
 * Segment between two points, reduced to its midpoint and one of four axis angles.
 */
using UnityEngine;

public struct Line {
  public Vector3 Start;
  public Vector3 End;

  public Line(Vector3 s, Vector3 e) {
    Start = s;
    End = e;
  }

  public Vector3 Center {
    get {
      return Vector3.Lerp(Start, End, 0.5f);
    }
  }

  /// <summary>
  /// x is checked first with a 0.1 tolerance, so (0,0) to (0.05,-1) gives 270 and a near-zero
  /// segment gives 90.
  /// </summary>
  public float Angle {
    get {
      if (Start.x - End.x > 0.1f)
        return 180;
      else if (Start.x - End.x < -0.1f)
        return 0;
      else if (Start.y - End.y > 0.1f)
        return 270;
      else
        return 90;
    }
  }
}
