class Sub{
    public static int m_iMY;
    public static int m_iMX;

    public static void init(int my, int mx){
        Sub.m_iMY = my;
        Sub.m_iMX = mx;
    }
    /// <summary>
    /// Positions are in units where 100 is one mesh. The method returns the flat (y, x) pairs of
    /// the meshes touching the point: four at a corner, two on an edge, otherwise one. Pairs
    /// outside 0..m_iMY and 0..m_iMX are dropped.
    /// </summary>
    public static int[] getAllMesh_RYX(int y, int x){
        int finegrid_surroundsMeshIndex = 0;
        int[] ristenRYX = new int[2*4];
            int iy, ix;
            iy = y / 100;
            ix = x / 100;
            // For example, y=200, x=300 is a corner and yields meshes (1,2), (2,2), (1,3) and
            // (2,3) when they are in bounds.
            if(y % 100 == 0 && x % 100 == 0){
                if(iy > 0 && ix > 0){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy-1;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix-1;
                    finegrid_surroundsMeshIndex++;
                }
                if(iy < Sub.m_iMY && ix > 0){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix-1;
                    finegrid_surroundsMeshIndex++;
                }
                if(iy > 0 && ix < Sub.m_iMX){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy-1;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix;
                    finegrid_surroundsMeshIndex++;
                }
                if(iy < Sub.m_iMY && ix < Sub.m_iMX){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix;
                    finegrid_surroundsMeshIndex++;
                }
            }else if(y % 100 == 0){
                if(iy > 0){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy-1;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix;
                    finegrid_surroundsMeshIndex++;
                }
                if(iy < Sub.m_iMY){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix;
                    finegrid_surroundsMeshIndex++;
                }
            }else{
                if(ix > 0 && x % 100 == 0){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix-1;
                    finegrid_surroundsMeshIndex++;
                }
                if(ix < Sub.m_iMX){
                    ristenRYX[finegrid_surroundsMeshIndex] = iy;
                    finegrid_surroundsMeshIndex++;
                    ristenRYX[finegrid_surroundsMeshIndex] = ix;
                    finegrid_surroundsMeshIndex++;
                }
            }
        // The array is trimmed to the pairs actually found, so its length is always even and may
        // be zero.
        int[] v = TUJLib.arrayresize(ristenRYX, finegrid_surroundsMeshIndex);
        return v;
    }
}
