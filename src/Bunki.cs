/// <summary>
/// Keeps a pool of point records in parallel static arrays indexed by slot, where m_y equal to -1
/// marks a free slot and resize pads m_y with -1. init must run first to set the cap m_max and
/// allocate one slot. add reuses the first free slot or grows the arrays by one. Each slot holds a
/// position, 18 bytes of bit flags read by isStraight, and a cell (m_my, m_mx) derived from the
/// rail angles there. remove only marks m_y, so the other arrays keep stale values until the slot
/// is reused.
/// </summary>
internal class Bunki {
	public static int m_max;
	public static sbyte[] m_sbaDia;
	public static short[] m_z;
	public static int[] m_y;
	public static int[] m_x;
	public static short[] m_my;
	public static short[] m_mx;
	public static int add(int z, int y, int x, int d) {
		var i=0;
		int[] ria=null;
		
		i=addIndex();
		m_z[i]=(short)z;
		m_y[i]=y;
		m_x[i]=x;
		// A reused slot keeps its old bits, so all 18 flag bytes are cleared; all-zero bits make
		// isStraight report 1.
		for(var p=0;p<18;p++) {
			m_sbaDia[i*18+p]=0;
		}
		ria=Rail.getAll_RZYX(z,y,x);
		// If one rail's angle is parallel to d (compared mod 180), d takes the other rail's angle,
		// so the cell is stepped along the other rail.
		if(Rail.getAngleYX360(ria[0],y,x)%180==d%180) {
			d=Rail.getAngleYX360(ria[1],y,x);
		} else if(Rail.getAngleYX360(ria[1],y,x)%180==d%180) {
			d=Rail.getAngleYX360(ria[0],y,x);
		}
		// Offsets y by 50 along d, divides by 100 and truncates; e.g. y=250 with sin(d)=1 gives
		// (250+50)/100 = 3.
		m_my[i]=(short)(int)(((float)y+FastMath.sin(d)*100d/2d)/100d);
		m_mx[i]=(short)(int)(((float)x+FastMath.cos(d)*100d/2d)/100d);
		return i;
	}
	
	public static int addIndex() {
		var i=0;
		int n=0;

		n=size();
		
		for(i=0;i<n;i++) {
			if(m_y[i]==-1) {
				break;
			}
		}
		if(i==n) {
			// Returns -1 once every slot is used and size has reached m_max.
			if(i==m_max) { return -1; }
			resize(i+1);
		}
		return i;
	}
	
	public static void init(int m) {
		m_max=m;
		resize(1);
	}
	
	public static byte isElevated(int n) {
		byte r;
		
		if(m_z[n]!=0) {
			r=1;
		} else {
			r=0;
		}
		return r;
	}

	/// <summary>
	/// Returns 1 only if no valid record sits at (y,x), rails exist there, the point is not an end
	/// of a lone rail, every rail is within 30 of d by diffAngle90, and no rail holds both (z,y,x)
	/// and (z,w,v).
	/// </summary>
	public static byte isSet(int z,int y,int x,int d,int w,int v) {
		int[] ria=null;
		int i=0;

		for(i=0;i<size();i++) {
			if(isValid(i)!=0 && m_y[i]==y && m_x[i]==x) {
				return 0;
			}
		}
		
		ria=Rail.getAll_RZYX(z,y,x);
		if(ria==null) {
			return 0;
		}
		if(ria.Length==1) {
			if(Rail.isStart(ria[0],z,y,x)!=0 || Rail.isEnd(ria[0],z,y,x)!=0) {
				return 0;
			}
		}
		for(i=0;i<ria.Length;i++) {
			if(TUJLib.diffAngle90(d,Rail.getAngleYX360(ria[i],y,x))>30) {
				return 0;
			}
			if(Rail.isPointOnLine(ria[i],z,y,x)!=0 && Rail.isPointOnLine(ria[i],z,w,v)!=0) {
				return 0;
			}
		}
		return 1;
	}
	
	public static byte isStraight(int[] rzyx,int t) {
		return isStraight(searchIndexRZYX(rzyx),t);
	}
	
	public static byte isStraight(int n,int t) {
		// Each slot owns 18 bytes, i.e. 144 bits, so flag t of slot n is bit n*144+t; e.g. n=2,
		// t=5 gives bit 293.
		return isStraight(n*144+t);
	}
	
	public static byte isStraight(int i) {
		byte r;
		
		if(TUJLib.toBitFromASB(m_sbaDia,i)==0) {
			r=1;
		} else {
			r=0;
		}
		return r;
	}
	
	public static byte isValid(int i) {
		byte r;
		
		if(size()<=i || i<0) {
			r=0;
		} else if(m_y[i]==-1) {
			r=0;
		} else {
			r=1;
		}
		return r;
	}
	
	public static byte remove(int y,int x,byte be) {
		var n=0;
			
		n=searchIndex(y,x);
		if(n==-1) {
			return 0;
		}
		if(isElevated(n)!=be) {
			return 0;
		}
		m_y[n]=-1;
		return 1;
	}

	public static void removeM(int my,int mx,byte be) {
		// Scales the cell to the 100-unit grid and tries four corners and four edge midpoints,
		// skipping the centre; e.g. my=2, mx=3 covers y 200..300, x 300..400.
		my=my*100;
		mx=mx*100;
		remove(my,mx,be);
		remove(my,mx+50,be);
		remove(my,mx+100,be);
		remove(my+50,mx,be);
		remove(my+50,mx+100,be);
		remove(my+100,mx,be);
		remove(my+100,mx+50,be);
		remove(my+100,mx+100,be);
	}

	public static void resize(int i) {
		m_sbaDia=TUJLib.arrayresize(m_sbaDia,i*18);
		m_z=TUJLib.arrayresize(m_z,i);
		m_y=TUJLib.arrayresize(m_y,i,-1);
		m_x=TUJLib.arrayresize(m_x,i);
		m_my=TUJLib.arrayresize(m_my,i);
		m_mx=TUJLib.arrayresize(m_mx,i);
	}
	
	public static int searchIndex(int y,int x) {
		int i=0;
		for(i=0;i<size();i++) {
			if(m_y[i]==y && m_x[i]==x) {
				return i;
			}
		}
		return -1;
	}

	public static int searchIndex(int z,int y,int x) {
		int i=0;
		for(i=0;i<size();i++) {
			if(m_z[i]==z && m_y[i]==y && m_x[i]==x) {
				return i;
			}
		}
		return -1;
	}
	
	public static int searchIndex(int y,int x,byte be) {
		int i=0;
		for(i=0;i<size();i++) {
			if(isElevated(i)==be && m_y[i]==y && m_x[i]==x) {
				return i;
			}
		}
		return -1;
	}
	
	public static int searchIndex(int[] yx) {
		return searchIndex(yx[0],yx[1]);
	}
	
	public static int searchIndexRZYX(int[] zyx) {
		return searchIndex(zyx[0],zyx[1],zyx[2]);
	}
	
	public static int searchIndexM(int my,int mx) {
		int i=0;
		for(i=0;i<size();i++) {
			// Free slots are skipped because their stale cell may still match.
			if(m_y[i]!=-1 && m_my[i]==my && m_mx[i]==mx) {
				return i;
			}
		}
		return -1;
	}
	
	public static int size() {
		return m_y.Length;
	}
}
