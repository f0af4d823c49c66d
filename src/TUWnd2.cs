/// <summary>
/// Extends TUWnd windows with virtual layout and a selectable list of text lines. Window and text
/// positions are kept in virtual units and converted to pixels by _wm_size_main. _wm_size reruns
/// that for every window, then for every text, when the screen or font changes. A window used as a
/// menu keeps its current line in m_ia2Pos. Each selection change calls swapTextColor to toggle the
/// old line's colours off, moves the position, then toggles the new line on.
/// </summary>
class TUWnd2 : TUWnd{
    //textWndとして使用する場合
    public static int[] m_ia2Pos;
    public static int[] m_iaVY;
    public static int[] m_iaVX;
    public static int[] m_iaVW;
    public static int[] m_iaVV;
    public static int[] m_iaF;
    public static int m_iRY;
    public static int m_iRX;
    public static void init(){
        TUWnd.init();
        TUWnd2.m_ia2Pos = new int[256];
        TUWnd2.m_iaVY = new int[256];
        TUWnd2.m_iaVX = new int[256];
        TUWnd2.m_iaVW = new int[256];
        TUWnd2.m_iaVV = new int[256];
        TUWnd2.m_iaF = new int[256];
        TUWnd2.m_iRY = 480;
        TUWnd2.m_iRX = 480;
        // m_iFont is set before TUW_Text2.init, which does not set it.
        TUW_Text2.m_iFont = 48;

        TUW_Text2.init();
    }
    public static int add(int y, int x, int w, int v){
        return TUWnd2.add(y,x,w,v,-1);
    }
    public static int add(int y, int x, int w, int v, int c){
        int r = TUWnd.add(y,x,w,v,c);
        TUWnd2.m_iaVY[r] = y;
        TUWnd2.m_iaVX[r] = x;
        TUWnd2.m_iaVW[r] = w;
        TUWnd2.m_iaVV[r] = v;
        // -1 means put draws no inner frame.
        TUWnd2.m_iaF[r] = -1;
        TUWnd2._wm_size_main(r);
        return r;
    }
    public static unsafe void addText(int n, int y, int x, int c, sbyte* cp){
        TUWnd2.addText(n,y,x,c,-1,cp);
    }
    public static void addText(int n, int y, int x, int c, J_String s){
        TUWnd2.addText(n,y,x,c,-1,s);
    }
    public static unsafe void addText(int n, int y, int x, int fc, int bc, sbyte* cp){
        J_String s = new J_String(cp);
        TUWnd2.addText(n,y,x,fc,bc,s);
    }
    public static void addText(int n, int y, int x, int fc, int bc, J_String s){
        int i = 0;
        while(i<256){
            // Texts of window n occupy slots n*256 to n*256+255 of TUWnd.m_iaT, with -1 marking a
            // free one. When all 256 are in use, the text is not added.
            int tunr = n * 256 + i;
            if(TUWnd.m_iaT[tunr] == -1){
                // 8204 is 8192|12, a height of exactly one font size. The width is 6 font-twelfths
                // per byte, so a 5-byte string at font 48 gets 5*6*48/12 = 120 pixels.
                int vw = 8204;
                int vv = s.getBytes().Length * 6 | 8192;
                TUWnd.m_iaT[tunr] = TUW_Text2.add(y,x,vw,vv,fc,bc, s);
                break;
            }
            i++;
        }
    }
    public static void cmdDown(int n){
        TUWnd2.swapTextColor(n);
        TUWnd2.m_ia2Pos[n]++;
        // getText returns -1 past the last line, so stepping down from the last line wraps to 0.
        if(TUWnd.getText(n,TUWnd2.m_ia2Pos[n]) == -1){
            TUWnd2.m_ia2Pos[n] = 0;
        }
        TUWnd2.swapTextColor(n);
    }
    public static void cmdUp(int n){
        TUWnd2.swapTextColor(n);
        int before = TUWnd2.m_ia2Pos[n];
        TUWnd2.m_ia2Pos[n]--;
        if(before == 0){
            TUWnd2.m_ia2Pos[n] = TUWnd.getTextCount(n) - 1;
        }
        TUWnd2.swapTextColor(n);
    }
    public static void endCmd(int n){
        TUWnd2.swapTextColor(n);
    }
    public static void put(int n){
        TUWnd.put(n);
        if(TUWnd2.m_iaF[n] != -1){
            int x,y,w,v;
            v = TUWnd.m_iaV[n];
            w = TUWnd.m_iaW[n];
            x = TUWnd.m_iaX[n];
            y = TUWnd.m_iaY[n];
            TUWnd.m_tug.setColor(TUWnd2.m_iaF[n]);
            // Draws a frame one pixel inside the window edge and leaves its corner pixels undrawn.
            TUWnd.m_tug.m_g.drawLine(x+2, y+1, x+v-3, y+1);
            TUWnd.m_tug.m_g.drawLine(x+1, y+2, x+1, y+w-3);
            TUWnd.m_tug.m_g.drawLine(x+v-2, y+2, x+v-2, y+w-3);
            TUWnd.m_tug.m_g.drawLine(x+2, y+w-2, x+v-3, y+w-2);
        }
    }
    public static void setTextFont(int n){
        TUW_Text2.m_iFont = n;
    }
    public static void startCmd(int n){
        // startCmd and endCmd each toggle the current line once, so they highlight and unhighlight
        // it in pairs.
        TUWnd2.swapTextColor(n);
    }
    public static void swapTextColor(int n){
        TUWnd.swapTextColor(n, TUWnd2.m_ia2Pos[n]);
    }
    public static void _wm_size(int y, int x, int f){
        TUWnd2.m_iRY = y;
        TUWnd2.m_iRX = x;
        // The font is set first because the font-relative values of both windows and texts use it.
        TUWnd2.setTextFont(f);
        int i = 0;
        while(i<256){
            if(TUWnd.m_iaC[i] != -2){
                TUWnd2._wm_size_main(i);
            }
            i = i + 1;
        }
        TUW_Text2._wm_size(y,x);
    }
    public static void  _wm_size_main(int n){
        int vx, vw, vv;
        int vy = TUWnd2.m_iaVY[n] & 4095;
        if((TUWnd2.m_iaVY[n] & 8192) != 0){
            TUWnd.m_iaY[n] = vy * TUW_Text2.m_iFont / 12;
        }else{
            TUWnd.m_iaY[n] = vy * TUWnd2.m_iRY / 480;
        }
        // Window coordinates use two more bits than texts: 4096 negates the value, and 16384 then
        // adds half the screen size. For example, an X of 16384|4096|100 with m_iRX 960 becomes
        // -200 + 480 = 280.
        if((TUWnd2.m_iaVY[n] & 4096) != 0){
            TUWnd.m_iaY[n] = -TUWnd.m_iaY[n];
        }
        if((TUWnd2.m_iaVY[n] & 16384) != 0){
            TUWnd.m_iaY[n] += TUWnd2.m_iRY / 2;
        }
        vx = TUWnd2.m_iaVX[n] & 4095;
        if((TUWnd2.m_iaVX[n] & 8192) != 0){
            TUWnd.m_iaX[n] = vx * TUW_Text2.m_iFont / 12;
        }else{
            TUWnd.m_iaX[n] = vx * TUWnd2.m_iRX / 480;
        }
        if((TUWnd2.m_iaVX[n] & 4096) != 0){
            TUWnd.m_iaX[n] = -TUWnd.m_iaX[n];
        }
        if((TUWnd2.m_iaVX[n] & 16384) != 0){
            TUWnd.m_iaX[n] += TUWnd2.m_iRX / 2;
        }
        vw = TUWnd2.m_iaVW[n] & 4095;
        if((TUWnd2.m_iaVW[n] & 8192) != 0){
            TUWnd.m_iaW[n] = vw * TUW_Text2.m_iFont / 12;
        }else{
            TUWnd.m_iaW[n] = vw * TUWnd2.m_iRY / 480;
        }
        vv = TUWnd2.m_iaVV[n] & 4095;
        if((TUWnd2.m_iaVV[n] & 8192) != 0){
            TUWnd.m_iaV[n] = vv * TUW_Text2.m_iFont / 12;
        }else{
            TUWnd.m_iaV[n] = vv * TUWnd2.m_iRX / 480;
        }
    }

    //textWndとして使用する場合
    public static bool cmdSet(int n, int y, int x){
        bool b = false;
        if(y < TUWnd.m_iaY[n]){
            b = false;
        }else if(y >= TUWnd.m_iaY[n] + TUWnd.m_iaW[n]){
            b = false;
        }else if(x < TUWnd.m_iaX[n]){
            b = false;
        }else if(x >= TUWnd.m_iaX[n] + TUWnd.m_iaV[n]){
            b = false;
        }else{
            // Reached only when the point lies inside the window. Picking the line that is already
            // selected returns false and leaves the colours alone.
            int i = TUWnd2.searchTextIndex(n, y, x);
            if(i == -1 || i == TUWnd2.m_ia2Pos[n]){
                b = false;
            }else{
                TUWnd2.swapTextColor(n);
                TUWnd2.m_ia2Pos[n] = i;
                TUWnd2.swapTextColor(n);
                b = true;
            }
        }
        return b;
    }
    public static int searchTextIndex(int n, int y, int x){
        int i = 0;
        while(i<256){
            int ct = TUWnd.getText(n,i);
            if(ct == -1){
                break;
            }
            // Text rectangles are relative to the window origin, so the point is first shifted by
            // the window's pixel position.
            if(TUW_Text2.isRegion(ct,y-TUWnd.m_iaY[n],x-TUWnd.m_iaX[n])){
                return i;
            }
            i++;
        }
        return -1;
    }
}
