/*
 * A mutable three-float vector offering subtraction, a dot product, an affine transform by
 * A3DXMATRIX, perspective projection to integer screen coordinates and a point-in-triangle test.
 * PointInsideTriangle2D builds on the subtraction operator and Dot.
 */
using System;
using System.Drawing; 

namespace A3DX
{
    public class A3DXVECTOR3
    {
        public A3DXVECTOR3()
        {
            x = y = z = 0.0f; 
        }
        public A3DXVECTOR3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z; 
        }
        
        public static A3DXVECTOR3 operator -(A3DXVECTOR3 c1, A3DXVECTOR3 c2)
        {
            A3DXVECTOR3 v = new A3DXVECTOR3();
            v.x = c1.x - c2.x;
            v.y = c1.y - c2.y;
            v.z = c1.z - c2.z;
            return v;
        }

        /// <summary>
        /// Ignores the instance it is called on and uses only its two arguments.
        /// </summary>
        public float Dot(A3DXVECTOR3 v1, A3DXVECTOR3 v2)
        {
            return (v1.x * v2.x + v1.y * v2.y + v1.z * v2.z); 
        }

        public Point Project(float fov, int width, int height)
        {
            Point pt = new Point((int)this.x, (int)this.y);
            // p is the cotangent of half the field of view; with fov = pi/2 it is 1, so a width of
            // 640 gives xScale 320 (width / 2 is integer division).
            float p = (float)(Math.Cos(fov / 2) / Math.Sin(fov / 2));
            float xScale = p * (width /2);
            float yScale = p * (height/2);

            // At zero depth the point comes back as truncated x and y, unprojected.
            if (this.z.CompareTo(0.0f) == 0)
            {
                return pt;
            }
            
            float projection = 1 / this.z;
            pt.X = (int)((x) * xScale * projection + (width / 2)); 
            // Y is negated so that positive y points up on screen; with the numbers above, x = 1
            // and z = 2 give X = 1 * 320 * 0.5 + 320 = 480.
            pt.Y = (int)((-y) * yScale * projection + (height / 2)); 
            return pt; 
        }


        public A3DXVECTOR3 Transform(A3DXMATRIX m)
        {
            // Uses the top three rows with an implied w of 1, so _14, _24 and _34 translate and
            // the fourth row is unused.
            float tx = this.x * m._11 + this.y * m._12 + this.z * m._13 + m._14;
            float ty = this.x * m._21 + this.y * m._22 + this.z * m._23 + m._24;
            float tz = this.x * m._31 + this.y * m._32 + this.z * m._33 + m._34;
            A3DXVECTOR3 v = new A3DXVECTOR3(tx, ty, tz); 
            return v; 
        }

        public int PointInsideTriangle2D(Point p, A3DXVECTOR3 v2, A3DXVECTOR3 v3)
        {
            A3DXVECTOR3 v1 = new A3DXVECTOR3(p.X, p.Y, 0.0f);
            A3DXVECTOR3 c0 = v3 - this;
            A3DXVECTOR3 c1 = v2 - this;
            A3DXVECTOR3 c2 = v1 - this;

            float dot00 = c0.Dot(c0, c0);
            float dot01 = c0.Dot(c0, c1);
            float dot02 = c0.Dot(c0, c2);
            float dot11 = c1.Dot(c1, c1); 
            float dot12 = c1.Dot(c1, c2); 
            // Barycentric test with this vertex as origin; collinear vertices make the denominator
            // zero, and the z of this, v2 and v3 also enters the dot products.
            float invDeno = 1 / (dot00 * dot11 - dot01 * dot01);
            float u = (dot11 * dot02 - dot01 * dot12) * invDeno; 
            float v0 = (dot00 * dot12 - dot01 * dot02) * invDeno;

            // Strict comparisons make a point exactly on an edge or vertex return 0.
            if ((u > 0) && (v0 > 0) && ((u + v0) < 1))
            {
                return 1;
            }
            else
            {
                return 0; 
            }
        }

        public float x; 
        public float y; 
        public float z; 
    };
}
