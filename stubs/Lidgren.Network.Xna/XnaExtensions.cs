/*
 * Stand-in for the Lidgren.Network.Xna extensions, which no served package holds: writes and reads
 * XNA vectors and matrices on Lidgren messages. A Vector3 is its three floats X, Y, Z; a Matrix is
 * its sixteen floats M11 to M44, row by row; each is read back in the order it was written.
 */
using Microsoft.Xna.Framework;

namespace Lidgren.Network.Xna
{
    public static class XnaExtensions
    {
        public static void Write(this NetBuffer message, Vector3 vector)
        {
            message.Write(vector.X);
            message.Write(vector.Y);
            message.Write(vector.Z);
        }

        public static Vector3 ReadVector3(this NetBuffer message)
        {
            return new Vector3(message.ReadFloat(), message.ReadFloat(), message.ReadFloat());
        }

        public static void WriteMatrix(this NetBuffer message, Matrix matrix)
        {
            for (int i = 0; i < 16; i++)
                message.Write(matrix[i]);
        }

        public static Matrix ReadMatrix(this NetBuffer message)
        {
            Matrix matrix = new Matrix();
            for (int i = 0; i < 16; i++)
                matrix[i] = message.ReadFloat();
            return matrix;
        }
    }
}
