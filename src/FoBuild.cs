/// <summary>
/// Stores placed buildings on a mesh grid in parallel short arrays: m_fo holds the building number
/// (-1 for a destroyed slot), m_ri a rail value, m_my and m_mx the mesh cell, and m_rz a z value.
/// add reuses the first destroyed slot and refuses any cell that a valid entry already occupies.
/// remove counts how many same-numbered buildings touch the target, then clears either that one
/// slot or every building with that number. The search methods scan the slots linearly and skip
/// destroyed ones. The neighbour methods look at the eight surrounding cells, either by building
/// number (getNeighbor) or by a prioritised list of rail values (searchNeighbor).
/// </summary>
class FoBuild{
    public static short[] m_fo; // 地形+建造物ID, -1=未設置
    //絶対座標
    public static short[] m_ri;
    public static short[] m_my;
    public static short[] m_mx;
    public static short[] m_rz;
    public static int add(int fo, int ri, int my, int mx, int rz){
        int n = 0; // 増設するindex+1
        // The free slot is found before the overlap test, but nothing is written unless the test
        // passes.
        while(n < FoBuild.size()){
            if(FoBuild.isValid(n)){
            }else{
                break;
            }
            n++;
        }
        int i = 0; // 重なっている場所に既存の建造物があるかチェックするインデックス
        while(i < FoBuild.size()){
            // Overlap is judged by my and mx alone, so two buildings with different rz still
            // cannot share a cell.
            if(FoBuild.isValid(i) && FoBuild.m_my[i] == my
               && FoBuild.m_mx[i] == mx){
                return -1; // 重なり発生
            }
            i++;
        }
        if(n == FoBuild.size()){
            FoBuild.resize(n+1);
        }
        FoBuild.m_fo[n] = (short)fo;
        FoBuild.m_ri[n] = (short)ri;
        FoBuild.m_my[n] = (short)my;
        FoBuild.m_mx[n] = (short)mx;
        FoBuild.m_rz[n] = (short)rz;
        return n;
    }
    public static int[] getAll_Form(int fo){
        int[] va = new int[FoBuild.size()];
        int ii = 0;
        int n = FoBuild.size() - 1;
        // Scans from the highest index down, so matches come out in descending index order.
        while(n >= 0){
            if(FoBuild.isValid(n) && FoBuild.m_fo[n] == fo){
                va[ii] = n;
                ii++;
            }
            n--;
        }
        int[] v = TUJLib.arrayresize(va, ii);
        return v;
    }
    public static int[] getAll_RYX(int y, int x){
        int[] fa = null;
        // 興味領域が重なっている総てのmesh座標
        int[] ria = Sub.getAllMesh_RYX(y, x);
        int n;
        n = 0;
        // The pairs come as my then mx, and the valid entries in each cell are collected in turn.
        // fa stays null when the point touches no mesh cell.
        if(ria != null){
            while(n < ria.Length){
                fa = TUJLib.arrayadd(fa, FoBuild.searchIndex(ria[n], ria[n+1]));
                n = n + 2;
            }
        }
        int[] v = fa;
        return v;
    }
    public static int getMY(int n){
        return (int)FoBuild.m_my[n];
    }
    public static int getMX(int n){
        return (int)FoBuild.m_mx[n];
    }
    public static int[] getNeighbor(int n){ // 隣接する建物
        // Room for all eight neighbours is allocated.
        int[] ra = new int[8];
        int ri = 0;
        int k = FoBuild.size() - 1;
        while(k >= 0){
            if(FoBuild.isValid(k) && k != n){
                // A neighbour must have the same building number and lie in one of the eight cells
                // around n. For n at (5,5), that means entries at my 4 to 6 and mx 4 to 6; n
                // itself is excluded.
                if(FoBuild.m_fo[k] == FoBuild.m_fo[n]
                   && TUJLib.abs(FoBuild.m_my[k] - FoBuild.m_my[n]) <= 1
                   && TUJLib.abs(FoBuild.m_mx[k] - FoBuild.m_mx[n]) <= 1){
                    ra[ri] = k;
                    ri = ri + 1;
                }
            }
            k--;
        }
        int[] v;
        // Null, not an empty array, means there is no neighbour, and getNeighborCount relies on
        // this.
        if(ri == 0){
            v = null;
        }else{
            v = TUJLib.arrayresize(ra, ri);
        }
        return v;
    }
    public static int getNeighborCount(int n){ // 何方向に接しているか数える
        int[] v = getNeighbor(n);
        int r;
        if(v == null){
            r = 0;
        }else{
            r = v.Length;
        }
        return r;
    }
    public static int getRail(int n){
        int r = (int)FoBuild.m_ri[n];
        return r;
    }
    public static bool isForm(int n, int fo){
        bool b;
        if(FoBuild.m_fo[n] == fo) { b = true; }
        else { b = false; }
        return b;
    }
    public static bool isValid(int i){
        bool b;
        if(i < 0 || FoBuild.size() <= i){ // 存在しない
            b = false;
        }else if(FoBuild.m_fo[i] == (short)-1){ // 破壊されている
            b = false;
        }else{
            b = true;
        }
        return b;
    }
    public static int remove(int rz, int my, int mx){
        int r = remove(searchIndex(rz,my,mx));
        return r;
    }
    public static int remove(int n){
        int r;
        if(isValid(n) == false){
            r = -1;
        }else{
            int ra = (int)FoBuild.m_fo[n];
            int rb = getNeighborCount(n); // 何方向から接しているか, 建物は削除前に呼び出すこと！
            // With two or more touching buildings of the same number, every slot with that number
            // is cleared, n included.
            if(rb > 1){ // 隣接する他の建物を壊す
                removeAll(ra);
            }
            // For building number 5: with exactly one neighbour the result is 5 and only n is
            // cleared. With none, or with two or more, the result is 5 + 16384 = 16389.
            if(rb != 1){
                ra = ra + 16384; // 建物番号に独立を意味する0x4000を加算
            }
            FoBuild.m_fo[n] = (short)-1; // 建物の壊滅
            r = ra;
        }
        return r;
    }
    public static int[] removeAll(int fo){
        int[] va = new int[FoBuild.size()*2];
        int ii = 0;
        int n = 0;
        while(n < FoBuild.size()){
            // Destroyed slots hold -1, so they never match a valid building number. The returned
            // array alternates the my and mx of each cleared slot.
            if(FoBuild.m_fo[n] == fo){
                va[ii] = (int)FoBuild.m_my[n];
                ii = ii + 1;
                va[ii] = (int)FoBuild.m_mx[n];
                ii = ii + 1;
                FoBuild.m_fo[n] = (short)-1;
            }
            n++;
        }
        int[] v = TUJLib.arrayresize(va, ii);
        return v;
    }
    public static void resize(int i){
        FoBuild.m_fo = TUJLib.arrayresize(FoBuild.m_fo, i, -1);
        FoBuild.m_ri = TUJLib.arrayresize(FoBuild.m_ri, i);
        FoBuild.m_my = TUJLib.arrayresize(FoBuild.m_my, i);
        FoBuild.m_mx = TUJLib.arrayresize(FoBuild.m_mx, i);
        FoBuild.m_rz = TUJLib.arrayresize(FoBuild.m_rz, i);
    }
    public static int[] searchNeighbor(int my, int mx, int[] ra){
        int ii;
        int[] va = new int[8];
        ii = 0;
        int n;
        // The eight cells are probed row by row from (my-1, mx-1) to (my+1, mx+1), skipping the
        // centre, so the result order follows that sweep.
        n = searchIndex_Rail(my-1, mx-1, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        n = searchIndex_Rail(my-1, mx, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        n = searchIndex_Rail(my-1, mx+1, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        n = searchIndex_Rail(my, mx-1, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        n = searchIndex_Rail(my, mx+1, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        n = searchIndex_Rail(my+1, mx-1, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        n = searchIndex_Rail(my+1, mx, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        n = searchIndex_Rail(my+1, mx+1, ra);
        if(n != -1){
            va[ii] = n;
            ii = ii + 1;
        }
        int[] v;
        if(ii == 0){
            v = null;
        }else{
            v = TUJLib.arrayresize(va, ii);
        }
        return v;
    }
    public static int[] searchFoBuild_Form(int fo){
        int[] ria = new int[FoBuild.size()];
        int ii = 0;
        int n = 0;
        while(n < FoBuild.size()){
            // isForm does not test validity, so asking for -1 lists destroyed slots. The result is
            // in ascending index order, and null when nothing matches.
            if(FoBuild.isForm(n, fo)){
                ria[ii] = n;
                ii++;
            }
            n++;
        }
        int[] v;
        if(ii == 0){
            v = null;
        }else{
            v = TUJLib.arrayresize(ria, ii);
        }
        return v;
    }
    public static int searchIndex(int rz, int my, int mx){
        int r = -1;
        int n = 0;
        while(n < size()){
            if(isValid(n) == false){
                n = n + 1;
                continue;
            }
            // An rz of -1 matches any stored rz. The first match in ascending index order wins.
            if((FoBuild.m_rz[n] == rz || rz == -1)
               && FoBuild.m_my[n] == my
               && FoBuild.m_mx[n] == mx){
                r = n;
                break;
            }
            n++;
        }
        return r;
    }
    public static int[] searchIndex(int my, int mx){
        int[] ria = null;
        ria = new int[FoBuild.size()];
        int ii = 0;
        int k;
        k = 0;
        while(k < size()){
            if(isValid(k) == false){
                k = k + 1;
                continue;
            }
            if(FoBuild.m_my[k] == my && FoBuild.m_mx[k] == mx){
                ria[ii] = k;
                ii = ii + 1;
            }
            k++;
        }
        int[] v = TUJLib.arrayresize(ria, ii);
        return v;
    }
    public static int searchIndex_Rail(int ri){
        int r = -1;
        int n;
        n = 0;
        while(n < size()){
            if(isValid(n) && FoBuild.m_ri[n] == ri){
                r = n;
                break;
            }
            n++;
        }
        return r;
    }
    public static int searchIndex_Rail(int my, int mx, int[] ra){
        int r = -1;
        int k;
        int n;
        int[] ria = searchIndex(my, mx);
        if(ria != null){
            n = 0;
            // ra is a priority list: for each rail value in turn, every entry in the cell is
            // tried, so an earlier value in ra beats a lower slot index. For example, ra {7,3}
            // with entries holding 3 and 7 returns the one holding 7.
            while(n < ra.Length && r == -1){
                k = 0;
                while(k < ria.Length){
                    int m = ria[k];
                    if((int)FoBuild.m_ri[m] == ra[n]){
                        r = m;
                        break;
                    }
                    k++;
                }
                n++;
            }
        }
        return r;
    }
    public static int searchFoIndex(int rz, int my, int mx){
        int r;
        int i = searchIndex(rz, my, mx);
        if(i == -1){
            r = -1;
        }else{
            r = (int)FoBuild.m_fo[i];
        }
        return r;
    }
    public static int[] searchFoIndexNeighbor(int my, int mx, int[] ria){
        int[] va = searchNeighbor(my, mx, ria);
        int n;
        int[] v;
        if(va == null){
            v = null;
        }else{
            n = 0;
            while(n < va.Length){
                // The indices are overwritten in place with building numbers, so the order still
                // follows searchNeighbor's sweep.
                va[n] = (int)FoBuild.m_fo[va[n]];
                n = n + 1;
            }
            v = va;
        }
        return v;
    }
    public static int searchForm(int fo){
        int r = -1;
        int n = 0;
        while(n < size()){
            if(isValid(n) && FoBuild.m_fo[n] == fo){
                r = n;
                break;
            }
            n++;
        }
        return r;
    }
    public static int size(){
        // m_fo must be allocated before any call, since its Length is read directly.
        return FoBuild.m_fo.Length;
    }
}
