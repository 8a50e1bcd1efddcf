/*
 * Holds a mutable pair of integers, X and Y, set by the constructor and changeable later; no
 * ordering between them is enforced.
 */
namespace MivaDex.VelvoRia.Internal.Util
{
    class ByteRange
    {
        int x;
        int y;
        public int X
        {
            get { return this.x;}
            set { this.x = value;}
        }
        public int Y
        {   
            get { return this.y;}
            set { this.y = value;}
        }
        public ByteRange(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

    }

}
