/// <summary>
/// Keeps each text item's layout in virtual units and turns it into pixel values stored in the base
/// TUW_Text arrays. add records the virtual y, x, w and v and converts them at once. _wm_size
/// stores a new screen size and reconverts every slot in use. isRegion then tests a pixel point
/// against the converted rectangle.
/// </summary>
class TUW_Text2 : TUW_Text{
    public static int[] m_iaVY;
    public static int[] m_iaVX;
    public static int[] m_iaVW;
    public static int[] m_iaVV;
    public static int m_iRY;
    public static int m_iRX;
    public static int m_iFont;
    public static void init(){
        m_iaVY = new int[1024];
        m_iaVX = new int[1024];
        m_iaVW = new int[1024];
        m_iaVV = new int[1024];
        m_iRY = 480;
        m_iRX = 480;
    }
    public static int add(int y, int x, int w, int v, int fc, int bc, J_String s){
        int r = TUW_Text.add(y,x,w,v,fc,bc, s);
        TUW_Text2.m_iaVY[r] = y;
        TUW_Text2.m_iaVX[r] = x;
        TUW_Text2.m_iaVW[r] = w;
        TUW_Text2.m_iaVV[r] = v;
        TUW_Text2._wm_size_main(r);
        return r;
    }
    public static void _wm_size(int y, int x){
        TUW_Text2.m_iRY = y;
        TUW_Text2.m_iRX = x;
        int i = 0;
        // Slots whose TUW_Text.m_iaFC is -1 are skipped. The arrays hold 1024 entries, so indices
        // from TUW_Text.add must stay below that.
        while(i<1024){
            if(TUW_Text.m_iaFC[i] != -1){
                TUW_Text2._wm_size_main(i);
            }
            i = i + 1;
        }
    }
    public static void  _wm_size_main(int n){
        int vx, vw, vv;
        // The low 12 bits hold the amount. Bit 8192 makes it relative to m_iFont, where 12 means
        // one font size; otherwise it is scaled from a 480 base. For example, 240 with m_iRY 600
        // gives 300, and 8192|30 with m_iFont 48 gives 120.
        int vy = TUW_Text2.m_iaVY[n] & 4095;
        if((TUW_Text2.m_iaVY[n] & 8192) != 0){
            TUW_Text.m_iaY[n] = vy * TUW_Text2.m_iFont / 12;
        }else{
            TUW_Text.m_iaY[n] = vy * TUW_Text2.m_iRY / 480;
        }
        vx = TUW_Text2.m_iaVX[n] & 4095;
        if((TUW_Text2.m_iaVX[n] & 8192) != 0){
            TUW_Text.m_iaX[n] = vx * TUW_Text2.m_iFont / 12;
        }else{
            TUW_Text.m_iaX[n] = vx * TUW_Text2.m_iRX / 480;
        }
        vw = TUW_Text2.m_iaVW[n] & 4095;
        if((TUW_Text2.m_iaVW[n] & 8192) != 0){
            TUW_Text.m_iaW[n] = vw * TUW_Text2.m_iFont / 12;
        }else{
            TUW_Text.m_iaW[n] = vw * TUW_Text2.m_iRY / 480;
        }
        vv = TUW_Text2.m_iaVV[n] & 4095;
        if((TUW_Text2.m_iaVV[n] & 8192) != 0){
            TUW_Text.m_iaV[n] = vv * TUW_Text2.m_iFont / 12;
        }else{
            TUW_Text.m_iaV[n] = vv * TUW_Text2.m_iRX / 480;
        }
    }
    public static bool isRegion(int n, int y, int x){
        bool b;
        // The rectangle is half-open: W is the height below Y and V the width right of X.
        if(y < TUW_Text.m_iaY[n]){
            b = false;
        }else if(y >= TUW_Text.m_iaY[n] + TUW_Text.m_iaW[n]){
            b = false;
        }else if(x < TUW_Text.m_iaX[n]){
            b = false;
        }else if(x >= TUW_Text.m_iaX[n] + TUW_Text.m_iaV[n]){
            b = false;
        }else{
            b = true;
        }
        return b;
    }
}
