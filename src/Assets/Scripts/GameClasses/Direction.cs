/*
 * Integer grid step where y grows downward, so up is (0,-1) and down is (0,1). Values come from
 * the named properties, from raw components or from a gesture direction code. They combine through
 * component-wise arithmetic and quarter turns that return new values; only Reverse changes the
 * instance itself.
 */
using UnityEngine;

public struct Direction {
  public Direction(int x, int y) {
    this.x = x;
    this.y = y;
  }

  /// <summary>
  /// Codes that match none of the four gestures give (0,0), so the result can be zero rather than a
  /// unit step.
  /// </summary>
  public Direction(int primaryDirection) {
    switch (primaryDirection) {
      case (int)Gesture.Directions.Up:
        this.x = 0;
        this.y = -1;
        break;
      case (int)Gesture.Directions.Left:
        this.x = -1;
        this.y = 0;
        break;
      case (int)Gesture.Directions.Right:
        this.x = 1;
        this.y = 0;
        break;
      case (int)Gesture.Directions.Down:
        this.x = 0;
        this.y = 1;
        break;
      default:
        this.x = 0;
        this.y = 0;
        break;
    }
  }

  public static Direction zero {
    get { return new Direction(0, 0); }
  }

  public static Direction up {
    get { return new Direction(0, -1); }
  }

  public static Direction down {
    get { return new Direction(0, 1); }
  }

  public static Direction left {
    get { return new Direction(-1, 0); }
  }

  public static Direction right {
    get { return new Direction(1, 0); }
  }

  public Direction Add(Direction d) {
    return new Direction(d.x + this.x, d.y + this.y);
  }

  public Direction Subtract(Direction d) {
    return new Direction(this.x - d.x, this.y - d.y);
  }

  public Direction Multiply(int multiplier) {
    return new Direction(multiplier * this.x, multiplier * this.y);
  }

  public bool Equals(Direction d) {
    return (d.x == this.x) && (d.y == this.y);
  }

  /// <summary>
  /// Works in place, so calling it on a copy, such as a value read from a property, leaves the
  /// original unchanged.
  /// </summary>
  public void Reverse() {
    this.x = -this.x;
    this.y = -this.y;
  }

  /// <summary>
  /// Quarter turn to (y, -x); with y pointing down, up (0,-1) becomes left (-1,0) and right (1,0)
  /// becomes up (0,-1).
  /// </summary>
  public Direction LeftOf {
    get {
      int newX = this.x == 0 ? 0 : -this.x;
      int newY = this.y;
      return new Direction(newY, newX);
    }
  }

  /// <summary>
  /// Turns the other way, to (-y, x), so up (0,-1) becomes right (1,0).
  /// </summary>
  public Direction RightOf {
    get {
      int newX = this.y == 0 ? 0 : -this.y;
      int newY = this.x;
      return new Direction(newX, newY);
    }
  }

  public Direction Opposite {
    get {
      int newX = this.x == 0 ? 0 : -this.x;
      int newY = this.y == 0 ? 0 : -this.y;
      return new Direction(newX, newY);
    }
  }

  public override string ToString() {
    return string.Format("({0},{1})", x, y);
  }

  public int x;
  public int y;
}
