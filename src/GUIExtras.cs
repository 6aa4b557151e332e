/*
 * Draws GUI lines and rectangle outlines by scaling and rotating one shared 1x1 texture through
 * GUI.matrix. Every overload funnels into the point-to-point DrawLine, with GUI.contentColor and
 * width 1 as defaults. These are GUI calls, so they belong in OnGUI code.
 */
using UnityEngine;

static public class GUIExtras
{
    /// <summary>
    /// Created on the first draw and then reused by every line.
    /// </summary>
    static public Texture2D lineTex;

    static public void DrawLine (Rect rect)
    {
        DrawLine(rect, GUI.contentColor, 1.0f);
    }
            
    static public void DrawLine (Rect rect, Color color)
    {
        DrawLine(rect, color, 1.0f);
    }
    
    static public void DrawLine (Rect rect, float width)
    {
        DrawLine(rect, GUI.contentColor, width);
    }
            
    static public void DrawLine (Rect rect, Color color, float width)
    {
        // The Rect is read as a start point plus a signed offset, so the line runs along its
        // diagonal.
        Vector2 pointA = new Vector2(rect.x, rect.y);
        Vector2 pointB = new Vector2(rect.x + rect.width, rect.y + rect.height);
        DrawLine(pointA, pointB, color, width);       
    }

    static public void DrawLine (Vector2 pointA, Vector2 pointB)
    {
        DrawLine(pointA, pointB, GUI.contentColor, 1.0f);
    }
            
    static public void DrawLine (Vector2 pointA, Vector2 pointB, Color color)
    {
        DrawLine(pointA, pointB, color, 1.0f);
    }
    
    static public void DrawLine (Vector2 pointA, Vector2 pointB, float width)
    {
        DrawLine(pointA, pointB, GUI.contentColor, width);
    }
            
    static public void DrawLine (Vector2 pointA, Vector2 pointB, Color color, float width)
    {
        Matrix4x4 matrixBackup = GUI.matrix;
        
        if (!lineTex) {
            lineTex = new Texture2D(1, 1);
        }
        
        Color savedColor = GUI.color;
        GUI.color = color;
        
        // Vector3.Angle is unsigned (0–180), so the sign is taken from the y order. With A at
        // (0,10) and B at (10,0), the 45° angle becomes -45°.
        float angle = Vector3.Angle(pointB - pointA, Vector2.right);
        
        if (pointA.y > pointB.y) {
            angle = -angle;
        }

        // Scales the unit texture to length × width and then rotates it about pointA. Both
        // operations compose onto GUI.matrix, so the 1x1 draw becomes a rotated bar.
        GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width), new Vector2(pointA.x, pointA.y + 0.5f));
        GUIUtility.RotateAroundPivot(angle, pointA);
        GUI.DrawTexture(new Rect(pointA.x, pointA.y, 1, 1), lineTex);
        
        // Restoring the matrix and color keeps later GUI calls unaffected.
        GUI.matrix = matrixBackup;
        GUI.color = savedColor;
    }

    static public void DrawRectOutline (Rect rect)
    {
        DrawRectOutline(rect, GUI.contentColor, 1.0f);
    }
            
    static public void DrawRectOutline (Rect rect, Color color)
    {
        DrawRectOutline(rect, color, 1.0f);
    }
    
    static public void DrawRectOutline (Rect rect, float width)
    {
        DrawRectOutline(rect, GUI.contentColor, width);
    }
            
    static public void DrawRectOutline (Rect rect, Color color, float width)
    {
        // Unlike DrawLine(Rect), the Rect here gives opposite corners of the outline.
        Vector2 pointA = new Vector2(rect.xMin, rect.yMin);
        Vector2 pointB = new Vector2(rect.xMin + rect.width, rect.yMin + rect.height);
        DrawRectOutline(pointA, pointB, color, width);       
    }

    static public void DrawRectOutline (Vector2 pointA, Vector2 pointB)
    {
        DrawRectOutline(pointA, pointB, GUI.contentColor, 1.0f);
    }
            
    static public void DrawRectOutline (Vector2 pointA, Vector2 pointB, Color color)
    {
        DrawRectOutline(pointA, pointB, color, 1.0f);
    }
    
    static public void DrawRectOutline (Vector2 pointA, Vector2 pointB, float width)
    {
        DrawRectOutline(pointA, pointB, GUI.contentColor, width);
    }
            
    static public void DrawRectOutline (Vector2 pointA, Vector2 pointB, Color color, float width)
    {
        // C and F are the given corners, and D and E are the other two. The four lines go around
        // the rectangle in order.
        Vector2 pointC = pointA;
        Vector2 pointD = new Vector2(pointB.x, pointA.y);
        Vector2 pointE = new Vector2(pointA.x, pointB.y);
        Vector2 pointF = pointB;

        DrawLine(pointC, pointD, color, width);
        DrawLine(pointD, pointF, color, width);
        DrawLine(pointF, pointE, color, width);
        DrawLine(pointE, pointC, color, width);
    }
}
