// Stand-in for the Tao Framework's Tao.OpenGl (Gl and Glu), which no package registry serves.
// It is not a renderer: each member hands on to Mesa's libGL.so.1 and libGLU.so.1, so the scene
// is really drawn. Only the members that the screensaver calls are here; constant values are
// those of gl.h and glu.h.
using System;
using System.Runtime.InteropServices;

namespace Tao.OpenGl
{
    public static class Gl
    {
        /// <summary>
        /// This stub binds libGL.so.1 by name, whereas Tao's Gl binds opengl32.dll and reaches
        /// libGL only through a Mono dll map; Glu below likewise binds libGLU.so.1 instead of
        /// glu32.dll.
        /// </summary>
        private const string Lib = "libGL.so.1";

        public const int GL_AMBIENT = 0x1200;
        public const int GL_AMBIENT_AND_DIFFUSE = 0x1602;
        public const int GL_BACK = 0x0405;
        public const int GL_BGRA = 0x80E1;
        public const int GL_BGRA_EXT = 0x80E1;
        public const int GL_BLEND = 0x0BE2;
        public const int GL_CLAMP = 0x2900;
        public const int GL_COLOR_BUFFER_BIT = 0x00004000;
        public const int GL_COMPILE = 0x1300;
        public const int GL_CULL_FACE = 0x0B44;
        public const int GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const int GL_DEPTH_TEST = 0x0B71;
        public const int GL_DIFFUSE = 0x1201;
        public const int GL_FALSE = 0;
        public const int GL_FILL = 0x1B02;
        public const int GL_FRONT = 0x0404;
        public const int GL_FRONT_AND_BACK = 0x0408;
        public const int GL_LIGHT0 = 0x4000;
        public const int GL_LIGHT1 = 0x4001;
        public const int GL_LIGHTING = 0x0B50;
        public const int GL_LIGHT_MODEL_TWO_SIDE = 0x0B52;
        public const int GL_LINEAR = 0x2601;
        public const int GL_LINES = 0x0001;
        public const int GL_LINE_SMOOTH = 0x0B20;
        public const int GL_LINE_SMOOTH_HINT = 0x0C52;
        public const int GL_MODELVIEW = 0x1700;
        public const int GL_MODULATE = 0x2100;
        public const int GL_NEAREST = 0x2600;
        public const int GL_NICEST = 0x1102;
        public const int GL_NORMALIZE = 0x0BA1;
        public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const int GL_POINT_SMOOTH = 0x0B10;
        public const int GL_POINT_SMOOTH_HINT = 0x0C51;
        public const int GL_POLYGON = 0x0009;
        public const int GL_POLYGON_SMOOTH = 0x0B41;
        public const int GL_POLYGON_SMOOTH_HINT = 0x0C53;
        public const int GL_POSITION = 0x1203;
        public const int GL_PROJECTION = 0x1701;
        public const int GL_QUADS = 0x0007;
        public const int GL_QUAD_STRIP = 0x0008;
        public const int GL_REPEAT = 0x2901;
        public const int GL_SHININESS = 0x1601;
        public const int GL_SMOOTH = 0x1D01;
        public const int GL_SPECULAR = 0x1202;
        public const int GL_SRC_ALPHA = 0x0302;
        public const int GL_TEXTURE_2D = 0x0DE1;
        public const int GL_TEXTURE_ENV = 0x2300;
        public const int GL_TEXTURE_ENV_MODE = 0x2200;
        public const int GL_TEXTURE_MAG_FILTER = 0x2800;
        public const int GL_TEXTURE_MIN_FILTER = 0x2801;
        public const int GL_TEXTURE_WRAP_S = 0x2802;
        public const int GL_TEXTURE_WRAP_T = 0x2803;
        public const int GL_TRIANGLE_STRIP = 0x0005;
        public const int GL_UNSIGNED_BYTE = 0x1401;

        [DllImport(Lib)] public static extern void glBegin(int mode);
        [DllImport(Lib)] public static extern void glBlendFunc(int sfactor, int dfactor);
        [DllImport(Lib)] public static extern void glCallList(int list);
        [DllImport(Lib)] public static extern void glClear(int mask);
        [DllImport(Lib)] public static extern void glClearColor(float red, float green, float blue, float alpha);
        [DllImport(Lib)] public static extern void glColor3f(float red, float green, float blue);
        [DllImport(Lib)] public static extern void glColor4d(double red, double green, double blue, double alpha);
        [DllImport(Lib)] public static extern void glColor4f(float red, float green, float blue, float alpha);
        [DllImport(Lib)] public static extern void glColor4fv(float[] v);
        [DllImport(Lib)] public static extern void glCullFace(int mode);
        [DllImport(Lib)] public static extern void glDisable(int cap);
        [DllImport(Lib)] public static extern void glEnable(int cap);
        [DllImport(Lib)] public static extern void glEnd();
        [DllImport(Lib)] public static extern void glEndList();
        [DllImport(Lib)] public static extern void glFlush();
        [DllImport(Lib)] public static extern int glGenLists(int range);
        [DllImport(Lib)] public static extern void glGenTextures(int n, int[] textures);
        [DllImport(Lib)] public static extern void glHint(int target, int mode);
        [DllImport(Lib)] public static extern void glLightModeli(int pname, int param);
        [DllImport(Lib)] public static extern void glLightfv(int light, int pname, float[] parameters);
        [DllImport(Lib)] public static extern void glLineWidth(float width);
        [DllImport(Lib)] public static extern void glLoadIdentity();
        [DllImport(Lib)] public static extern void glMaterialf(int face, int pname, float param);
        [DllImport(Lib)] public static extern void glMaterialfv(int face, int pname, float[] parameters);
        [DllImport(Lib)] public static extern void glMatrixMode(int mode);
        [DllImport(Lib)] public static extern void glNewList(int list, int mode);
        [DllImport(Lib)] public static extern void glNormal3dv(double[] v);
        [DllImport(Lib)] public static extern void glNormal3f(float nx, float ny, float nz);
        [DllImport(Lib)] public static extern void glPolygonMode(int face, int mode);
        [DllImport(Lib)] public static extern void glPopMatrix();
        [DllImport(Lib)] public static extern void glPushMatrix();
        [DllImport(Lib)] public static extern void glRotated(double angle, double x, double y, double z);
        [DllImport(Lib)] public static extern void glShadeModel(int mode);
        [DllImport(Lib)] public static extern void glTexCoord2d(double s, double t);
        [DllImport(Lib)] public static extern void glTexCoord2f(float s, float t);
        [DllImport(Lib)] public static extern void glTexEnvf(int target, int pname, float param);
        [DllImport(Lib)] public static extern void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels);
        [DllImport(Lib)] public static extern void glTexParameterf(int target, int pname, float param);
        [DllImport(Lib)] public static extern void glTranslated(double x, double y, double z);
        [DllImport(Lib)] public static extern void glVertex3d(double x, double y, double z);
        [DllImport(Lib)] public static extern void glVertex3dv(double[] v);
        [DllImport(Lib)] public static extern void glVertex3f(float x, float y, float z);
        [DllImport(Lib)] public static extern void glViewport(int x, int y, int width, int height);
    }

    public static class Glu
    {
        private const string Lib = "libGLU.so.1";

        public const int GLU_FILL = 100012;

        /// <summary>A handle to a quadric object made by gluNewQuadric.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct GLUquadric
        {
            private IntPtr handle;
        }

        [DllImport(Lib)] public static extern void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ);
        [DllImport(Lib)] public static extern GLUquadric gluNewQuadric();
        [DllImport(Lib)] public static extern void gluPartialDisk(GLUquadric quad, double inner, double outer, int slices, int loops, double start, double sweep);
        [DllImport(Lib)] public static extern void gluPerspective(double fovy, double aspect, double zNear, double zFar);
        [DllImport(Lib)] public static extern void gluQuadricDrawStyle(GLUquadric quad, int draw);
        [DllImport(Lib)] public static extern void gluSphere(GLUquadric quad, double radius, int slices, int stacks);
    }
}
