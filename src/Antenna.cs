/// <summary>
/// Keeps a table of antennas on a grid in four parallel static arrays indexed by slot. m_t holds
/// the type, and -1 marks a destroyed slot that add can reuse. Every lookup goes through
/// searchIndex, which matches z, y and x among valid slots only, so the coordinate overloads of
/// getType and remove are thin wrappers over the index forms. add and move both call searchIndex
/// first so that each location holds at most one antenna, and resize grows all four arrays
/// together.
/// </summary>
class Antenna{
    public static sbyte[] m_t; // 枠上アンテナの種類, -1=破壊
    public static short[] m_z; // Z座標；0=大枠上, 1=微小枠上
    public static int[] m_y; // 枠上アンテナの座標
    public static int[] m_x;

    public static int add(int t, int z, int y, int x){ // 新規追加
        int ri;
        // 重複（同じ場所に存在する）かどうか
        int i = searchIndex(z, y, x);
        // An antenna is already at this spot, so the result is -1 minus its type. A valid type is
        // at least 0, so this is always negative: type 3 gives -4, which callers can tell apart
        // from a new slot index.
        if(i != -1){
            ri = -1 - (int)Antenna.m_t[i];
        }else{
            int n;
            // 削除済みの場所があれば、そこに入れる
            n = 0;
            // Stops at the first destroyed slot (type -1). If there is none, n ends equal to
            // size() and the arrays grow by one.
            while(n < Antenna.size()){
                if(isValid(n)){
                }else{
                    break;
                }
                n++;
            }
            if(n == Antenna.size()){
                Antenna.resize(n+1);
            }
            Antenna.m_t[n] = (sbyte)t;
            Antenna.m_z[n] = (short)z;
            Antenna.m_y[n] = y;
            Antenna.m_x[n] = x;
            ri = n;
        }
        return ri;
    }
    public static int getType(int z, int y, int x){
        int r = Antenna.getType(Antenna.searchIndex(z,y,x));
        return r;
    }
    public static int getType(int n){ // -1=invalid, 0以上=type番号
        int r;
        if(isValid(n)){
            r = (int)Antenna.m_t[n];
        }else{
            r = -1;
        }
        return r;
    }
    public static bool isElevated(int n){ // 枠上ならばtrue
        bool b;
        // isValid is not checked here, so n must lie within the arrays.
        if(Antenna.m_z[n] != 0){
            b = true;
        }else{
            b = false;
        }
        return b;
    }
    public static bool isValid(int n){
        bool b;
        if(n < 0 || n >= size()){
            b = false;
        }else if(Antenna.m_t[n] == -1){
            b = false;
        }else{
            b = true;
        }
        return b;
    }
    public static int move(int fz, int fy, int fx, int tz, int ty, int tx){
        int ri;
        int fi = searchIndex(fz,fy,fx);
        // -1 means there is no antenna at the source and -2 means the source antenna's type is not
        // 0, so only type 0 antennas can move.
        if(fi < 0){ ri = -1; } // 現在位置にアンテナはない
        else if(Antenna.m_t[fi] != (sbyte)0){ ri = -2; } // tはアンテナではない
        else{
            int ti = searchIndex(tz, ty, tx);
            // On a collision the moving antenna is destroyed, and a type 0 antenna at the target
            // is destroyed too. -3 reports the collision.
            if(ti >= 0){ // 移動先にアンテナがすでにある
                remove(fi);
                if(Antenna.m_t[ti] == (sbyte)0){ // 移動先アンテナがtkなら
                    remove(ti);
                }
                ri = -3;
            }else{ // 移動先にアンテナはない
                Antenna.m_z[fi] = (short)tz;
                Antenna.m_y[fi] = ty;
                Antenna.m_x[fi] = tx;
                ri = fi;
            }
        }
        return ri;
    }
    public static bool remove(int z, int y, int x){
        bool b = remove(Antenna.searchIndex(z,y,x));
        return b;
    }
    public static bool remove(int[] zyx){
        bool b = remove(Antenna.searchIndex(zyx));
        return b;
    }
    public static bool remove(int n){
        bool b;
        if(n < 0 || n >= size()){
            b = false;
        }else{
            // The slot is only marked, not removed, so other antennas keep their indices and add
            // can reuse the slot.
            Antenna.m_t[n] = (sbyte)-1; // 破壊
            b = true;
        }
        return b;
    }
    public static void resize(int n){
        Antenna.m_t = TUJLib.arrayresize(Antenna.m_t, n, -1);
        Antenna.m_z = TUJLib.arrayresize(Antenna.m_z, n);
        Antenna.m_y = TUJLib.arrayresize(Antenna.m_y, n);
        Antenna.m_x = TUJLib.arrayresize(Antenna.m_x, n);
    }

    public static int searchIndex(int z, int y, int x){
        int r = -1;
        int n = Antenna.size() - 1;
        // add reuses freed slots, so the highest index is not necessarily the newest entry.
        while(n >= 0){ // indexが大きいものから
            if(isValid(n) && Antenna.m_z[n]==z && Antenna.m_y[n]==y && Antenna.m_x[n]==x){
                r = n;
                break;
            }
            n--;
        }
        return r;
    }
    public static int searchIndex(int[] zyx){
        int r = searchIndex(zyx[0], zyx[1], zyx[2]);
        return r;
    }
    public static void setType(int n, int t){
        // No check is made, so setting -1 here has the same effect as remove.
        Antenna.m_t[n] = (sbyte)t;
    }
    public static int size(){
        int r;
        // m_t is null before the first add, and that counts as an empty table.
        if(Antenna.m_t == null){
            r = 0;
        }else{
            r = Antenna.m_t.Length;
        }
        return r;
    }
}
