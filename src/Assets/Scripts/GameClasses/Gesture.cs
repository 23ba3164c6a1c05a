/// A touch gesture. Its directions are the four orthogonal ones, numbered as Direction(int) reads them.
public class Gesture {
  public enum Directions { Up, Left, Right, Down }
}
