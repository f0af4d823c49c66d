/// <summary>
/// Maps a point, given in units where one mesh cell spans 100, to the mesh cells that touch it. The
/// grid is m_iMY by m_iMX cells, set by init. The result is a flat array of my, mx pairs: one pair
/// for an interior point and up to four for a point on cell borders.
/// </summary>
class Sub{
    public static int m_iMY;
    public static int m_iMX;

    public static void init(int my, int mx){
        Sub.m_iMY = my;
        Sub.m_iMX = mx;
    }
    public static int[] getAllMesh_RYX(int y, int x){
        int n = 0;
        int[] myx = new int[2*4];
            int iy, ix;
            iy = y / 100;
            ix = x / 100;
            // A grid corner is shared by up to four cells. For y=200, x=300 in a 10 by 10 grid,
            // iy=2 and ix=3, giving pairs (1,2), (2,2), (1,3), (2,3).
            if(y % 100 == 0 && x % 100 == 0){
                if(iy > 0 && ix > 0){
                    myx[n] = iy-1;
                    n++;
                    myx[n] = ix-1;
                    n++;
                }
                if(iy < Sub.m_iMY && ix > 0){
                    myx[n] = iy;
                    n++;
                    myx[n] = ix-1;
                    n++;
                }
                if(iy > 0 && ix < Sub.m_iMX){
                    myx[n] = iy-1;
                    n++;
                    myx[n] = ix;
                    n++;
                }
                if(iy < Sub.m_iMY && ix < Sub.m_iMX){
                    myx[n] = iy;
                    n++;
                    myx[n] = ix;
                    n++;
                }
            }else if(y % 100 == 0){
                if(iy > 0){
                    myx[n] = iy-1;
                    n++;
                    myx[n] = ix;
                    n++;
                }
                if(iy < Sub.m_iMY){
                    myx[n] = iy;
                    n++;
                    myx[n] = ix;
                    n++;
                }
            }else{
                // y is not on a border here, so only the cells left and right of a vertical border
                // qualify. For y=250, x=300, the result is (2,2) then (2,3).
                if(ix > 0 && x % 100 == 0){
                    myx[n] = iy;
                    n++;
                    myx[n] = ix-1;
                    n++;
                }
                if(ix < Sub.m_iMX){
                    myx[n] = iy;
                    n++;
                    myx[n] = ix;
                    n++;
                }
            }
        int[] v = TUJLib.arrayresize(myx, n);
        return v;
    }
}
