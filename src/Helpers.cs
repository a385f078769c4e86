/*
 * Maps a unit axis vector to a Direction, with Vector2 equality allowing a tiny tolerance. Any
 * other vector, including zero, diagonals or other lengths, gives Up, and NotSet is never
 * returned.
 */
using UnityEngine;

public enum Direction
{
    NotSet,
    Up,
    Down,
    Left,
    Right
}

public class Helpers
{
    public static Direction DirToDirection(Vector2 dir)
    {
        Direction newDir = Direction.Up;
        if(dir == -Vector2.up)
        {
            newDir = Direction.Down;
        }
        else if(dir == Vector2.up)
        {
            newDir = Direction.Up;
        }
        else if(dir == -Vector2.right)
        {
            newDir = Direction.Left;
        }
        else if(dir == Vector2.right)
        {
            newDir = Direction.Right;
        }

        return newDir;
    }
}
