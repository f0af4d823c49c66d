/// <summary>
/// Tracks sections as slots of m_ti, where -2 marks a free slot, -1 an unoccupied section and any
/// other value the train index holding it. addRail, division, merge and the antenna checks create,
/// split or join sections in Rail.m_iHS and keep antennas of types 0, 1 and 2 and the signals at
/// the points in step. Train_rs claims sections by writing m_ti. delTrain and renewSignal release
/// them and set signal state 0 for a held section and 5 for a free one.
/// </summary>
internal class Heisoku {
	public static short[] m_ti;
	
	/// <summary>
	/// Reuses the first freed (-2) slot or grows by one; the new section starts unoccupied.
	/// </summary>
	public static short add() {
		short hs=0;
		for(hs=0;hs<size();hs++) {
			if(isValid(hs)==0) {
				break;
			}
		}
		if(hs==size()) {
			resize(hs+1);
		}
		m_ti[hs]=-1;
		return hs;
	}
	
	public static int addFoBuild(int my,int mx) {
		var i=0;
		int[] z_yx=null;
		int fo=0;
		
		var ri=Rail.searchIndexM(my,mx);
		if(ri<0) {
			return -1;
		}
		i=Station.addFoBuild(Rail.searchConnectAndOwnM(my,mx),my,mx,Rail.getZ_MYX(ri,my,mx));
		if(i<0) {
			return i;
		}
		fo=FoBuild.m_fo[i];
		z_yx=Rail.getFormRZYX(fo);
		Rail.renewFormRIRP(fo);
		// Positions from before and after renewFormRIRP are joined, so antennas are rechecked at
		// both the old and the new points.
		z_yx=TUJLib.arrayadd(z_yx,Rail.getFormRZYX(fo));
		checkSignalAntennaHeisoku(z_yx);
		return i;
	}
	
	public static void addSignalAntennaHeisoku(int z,int y,int x,int t) {
		Antenna.setType(division(z,y,x),t);
	}
	
	public static void checkSignalAntennaHeisoku(int z,int y,int x) {
		var t=0;
		
		var ai=Antenna.searchIndex(z,y,x);
		t=Rail.investigateAntenna(z,y,x);
		// The empty branches cover no antenna with none needed, or a type that already matches;
		// otherwise an antenna is created through division, erased with its sections merged, or
		// retyped.
		if(ai<0 && t<0) {
		} else if(Antenna.getType(ai)==t) {
		} else if(ai<0 && t>=0) {
			addSignalAntennaHeisoku(z,y,x,t);
		} else if(ai>=0 && t<0) {
			eraseSignalAntennaHeisoku(z,y,x);
		} else {
			Antenna.setType(ai,t);
		}
	}
	
	public static void checkSignalAntennaHeisoku(int[] zyx) {

		// zyx is a flat list of (z, y, x) triples.
		for(var i=0;i<zyx.Length;i+=3) {
			checkSignalAntennaHeisoku(zyx[i],zyx[i+1],zyx[i+2]);
		}
	}
	
	public static void eraseSignalAntennaHeisoku(int z,int y,int x) {
		Rail.eraseSignalAntenna(z,y,x);
		merge(z,y,x);
	}
	
	public static void merge(int rf,int rt) {
		remove(Rail.mergeHeisoku(rf,rt));
	}
	
	public static void merge(int z,int y,int x) {
		var i=0;
		int[] rn=null;
		
		rn=Rail.getAll_StartEnd(z,y,x);
		if(rn==null) {
			return;
		}
		// Every end whose section differs from rn[0]'s is merged into it, and the section id that
		// mergeHeisoku returns is freed.
		for(i=1;i<rn.Length;i++) {
			if(Rail.getHS(rn[0])!=Rail.getHS(rn[i])) {
				merge(rn[i],rn[0]);
			}
		}
	}
	
	public static void renewForm(int fo) {
		Rail.renewFormRIRP(fo);
		division(Rail.getPosRZYX_um_Form(fo,0));
		division(Rail.getPosRZYX_um_Form(fo,1));
	}
	
	public static void checkRail() {
		var i=0;

		for(i=0;i<Rail.size();i++) {
			if(Rail.isValid(i)==0) {
				continue;
			}
			// A valid rail left without a section gets a fresh one of its own.
			if(Rail.m_iHS[i]==-1) {
				Rail.changeHeisokuOne(i,add());
			}
		}
	}
	
	public static int addRail(int fz,int fy,int fx,int tz,int ty,int tx) {
		var ri=0;
							
		// Rail.add may reorder the endpoints, so they are read back before the antennas are
		// placed.
		ri=Rail.add(fz,fy,fx,tz,ty,tx);
		fz=Rail.m_iFZ[ri];
		fy=Rail.m_iFY[ri];
		fx=Rail.m_iFX[ri];
		tz=Rail.m_iTZ[ri];
		ty=Rail.m_iTY[ri];
		tx=Rail.m_iTX[ri];
		if(Rail.m_iHS[ri]==-1) {
			Rail.m_iHS[ri]=add();
			Antenna.add(0,fz,fy,fx);
			Antenna.add(0,tz,ty,tx);
		}
		if(Antenna.getType(fz,fy,fx)>0) {
			Rail.addSignal(ri);
		}
		// Bit 16384 on the rail index selects the to-end's signal.
		if(Antenna.getType(tz,ty,tx)>0) {
			Rail.addSignal(ri^16384);
		}
		return ri;
	}
	
	public static void removeFoBuild(int z,int y,int x) {
		checkSignalAntennaHeisoku(Rail.removeFoBuild(z,y,x));
		checkRail();
	}
	
	public static void delTrain(int ti) {
		var i=0;
		
		for(i=0;i<size();i++) {
			if(m_ti[i]==ti) {
				// Every section held by ti is released and its signal set to the free state 5.
				m_ti[i]=-1;
				renewSignal(i);
			}
		}
	}
	
	public static int division(int z,int y,int x) {
		var ai=-1;
		int[] rn=null;
		
		rn=Rail.getAll_StartEnd(z,y,x);
		if(rn==null) {
			Rail.division(z,y,x);
			rn=Rail.getAll_StartEnd(z,y,x);
		}
		// A single end needs no split; two ends already in different sections keep their existing
		// antenna.
		if(rn.Length==1) {
			return -1;
		}
		if(rn.Length==2 && Rail.getHS(rn[0])!=Rail.getHS(rn[1])) {
			return Antenna.searchIndex(z,y,x);
		}
		ai=Antenna.add(1,z,y,x);
		Rail.changeHeisokuOne(rn[1],add(),rn[0]);
		Rail.addSignal(rn[0]);
		Rail.addSignal(rn[1]);
		if(rn.Length==2) {
			return ai;
		}
		Rail.addSignal(rn[2]);
		// Only the low 12 bits (mask 4095) index m_iHS, so the flag bits are dropped.
		rn[0]=rn[0]&4095;
		rn[1]=rn[1]&4095;
		rn[2]=rn[2]&4095;
		// At a three-way point, each branch still sharing a section with rn[2] is split off again,
		// with a type-2 antenna.
		if(Rail.m_iHS[rn[0]]==Rail.m_iHS[rn[2]]) {
			Antenna.add(2,z,y,x);
			Rail.changeHeisokuOne(rn[0],add(),rn[2]);
		}
		if(Rail.m_iHS[rn[1]]==Rail.m_iHS[rn[2]]) {
			Antenna.add(2,z,y,x);
			Rail.changeHeisokuOne(rn[1],add(),rn[2]);
		}
		return ai;
	}
	
	public static int division(int[] zyx) {
		if(zyx==null) {
			return -1;
		}
		return division(zyx[0],zyx[1],zyx[2]);
	}
	
	public static void erase_Rail(int rn) {
		remove(Rail.eraseHeisoku(rn));
	}

	public static int getTI_Rail(int rn) {
		return m_ti[Rail.m_iHS[rn]];
	}
	
	public static int searchAntenna(int z,int y,int x) {
		int[] rn=null;
		
		rn=Rail.getAll_StartEnd(z,y,x);
		if(rn==null || rn.Length==1) {
			return -1;
		}
		// Returns 0 at a three-way point, 1 where two ends lie in different sections, and -1
		// otherwise.
		if(rn.Length==3) {
			return 0;
		}
		if(Rail.m_iHS[rn[0]]!=Rail.m_iHS[rn[1]]) {
			return 1;
		}
		return -1;
	}
	
	public static void setTI_Rail(int rn,int v) {
		m_ti[Rail.m_iHS[rn]]=(short)v;
	}
				
	public static byte isValid(int n) {
		byte r;
		
		if(n<0 || size()<=n) {
			r=0;
		} else if(m_ti[n]==-2) {
			r=0;
		} else {
			r=1;
		}
		return r;
	}

	public static byte remove(int n) {
		byte r;
		
		if(n<0 || size()<=n) {
			r=0;
		} else {
			m_ti[n]=-2;
			r=1;
		}
		return r;
	}
	
	public static void renewSignal(int n) {
		if(m_ti[n]>=0) {
			Rail.setSignalSt(n,0);
		} else {
			Rail.setSignalSt(n,5);
		}
	}
	
	public static void resize(int n) {
		m_ti=TUJLib.arrayresize(m_ti,n,-2);
	}
	
	public static int size() {
		if(m_ti==null) {
			return 0;
		}
		return m_ti.Length;
	}
}
