/// <summary>
/// Stores trains as chains of car slots in parallel arrays with two entries per car, st*2 for the
/// first end and st*2+1 for the second. m_ac[st*2] is the back link set from fr and m_ac[st*2+1]
/// the next link; each is -1 at a chain end, and -2 in m_ac[st*2] marks a free slot. For each end,
/// m_ari holds a rail index with bit 16384 as a direction flag and m_arp a position along that
/// rail. renewRZYX and renewMYX derive coordinates and cells from these. advance and moveRail shift
/// ends between rails and then claim sections again in Heisoku.m_ti, while reverse flips a whole
/// chain in place.
/// </summary>
internal class Train_rs {
	public static short[] m_ac;
	public static short[] m_ari;
	public static long[] m_arp;
	public static short[] m_amy;
	public static short[] m_amx;
	public static int[] m_az;
	public static int[] m_ay;
	public static int[] m_ax;
	
	public static short add(int rc,int fr) {
		short st=0;
		
		for(st=0;st<size();st++) {
			if(isValid(st)==0) {
				break;
			}
		}
		if(st==size()) {
			resize(st+1);
		}
		// The back link is written before recursing, so the inner add sees this slot as taken;
		// e.g. rc=3 yields three linked slots, the last with next -1.
		m_ac[st*2]=(short)fr;
		if(--rc>0) {
			var r=add(rc,st);
			m_ac[st*2+1]=r;
		} else {
			m_ac[st*2+1]=-1;
		}
		return st;
	}
	
	public static byte advance(int ed,long l,int ti) {
		var i=0;
		byte b2_over=0;
		int tw=0;
		byte b2_heisoku=0;
		byte again=0;
		int ahead=0;
		
		// Subtracts l from both ends of every car, following the back links from ed.
		for(tw=ed;tw!=-1;tw=m_ac[tw*2]) {
			i=tw*2;
			m_arp[i  ]=m_arp[i  ]-l;
			m_arp[i+1]=m_arp[i+1]-l;
		}
		tw=ed;
		do {
			again=0;
			for(var rs=ed;rs!=-1;rs=m_ac[rs*2]) {
				tw=rs;
				i=rs*2;
				// A second end at or below zero moves to the first end's rail, placed 22809600000
				// (99 times the um2cm divisor) beyond the first end's position.
				if(m_arp[i+1]<=0L) {
					b2_heisoku=1;
					m_ari[i+1]=m_ari[i];
					m_arp[i+1]=m_arp[i]+22809600000L;
					if(m_arp[i+1]<0L && b2_over==0) {
						again=1;
					}
				}
				// A car with no back link whose first end has reached zero sets the overrun flag
				// that advance returns.
				if(m_ac[i]==-1 && m_arp[i]<=0L) {
					b2_over=1;
					break;
				}
				// A first end at or below zero takes the rail of the second end of the car its
				// back link names, at that position plus 230400000.
				if(m_arp[i]<=0L) {
					b2_heisoku=1;
					ahead=m_ac[i]*2+1;
					m_ari[i]=m_ari[ahead];
					m_arp[i]=m_arp[ahead]+230400000L;
					if(m_arp[i]<0L && b2_over==0) {
						again=1;
					}
				}
			}
		} while(again!=0);
		// After any rail change, all of the train's sections are released and claimed again
		// starting from tw.
		if(b2_heisoku!=0) {
			Heisoku.delTrain(ti);
			setHeisoku(ti,tw,1);
		}
		return b2_over;
	}
	
	public static int[] getAllRS(int st) {
		var i=0;
		
		// Uses a fixed buffer of 99 entries, trimmed to the chain length.
		int[] rs=new int[99];
		do {
			rs[i]=st;
			i++;
			st=m_ac[st*2+1];
		} while(st!=-1);
		return TUJLib.arrayresize(rs,i);
	}
	
	public static int getAngleYX360(int st,int n) {
		var ti=getIndex(st,n*2);
		// With both ends on one rail, that rail's angle with the direction bit flipped is used;
		// otherwise the angle of the vector between the two end positions.
		if(m_ari[ti]==m_ari[ti+1]) {
			return Rail.getAngleYX360(m_ari[ti]^16384);
		}
		return TUJLib.getAngleYX360(getVectorYX(st,n));
	}
	
	public static float getAngleZ(int st,int n) {
		var ti=getRSIndex(st,n);
		if(m_ari[ti*2]==m_ari[ti*2+1]) {
			return Rail.getAngleZ(m_ari[ti*2]^16384);
		}
		return TUJLib.getAngle(m_az[ti*2]-m_az[ti*2+1],100);
	}
	
	public static int getIndex(int st,int p) {
		int ti=getRSIndex(st,p/2);
		if(ti==-1) {
			return -1;
		}
		// p counts ends along the chain, car p/2 and end p&1; e.g. p=5 is the third car's second
		// end.
		return ti*2+(p&1);
	}
	
	public static int getMY(int st,int p) {
		int ti=getIndex(st,p);
		if(ti==-1) {
			return -1;
		}
		return m_amy[ti];
	}
	
	public static int getMX(int st,int p) {
		var ti=getIndex(st,p);
		if(ti==-1) {
			return -1;
		}
		return m_amx[ti];
	}
	
	public static int getRCZ(int st,int n) {
		var ti=getRSIndex(st,n);
		return (m_az[ti*2]+m_az[ti*2+1])/2;
	}

	public static int getRCY(int st,int n) {
		var ti=getRSIndex(st,n);
		return (m_ay[ti*2]+m_ay[ti*2+1])/2;
	}

	public static int getRCX(int st,int n) {
		var ti=getRSIndex(st,n);
		return (m_ax[ti*2]+m_ax[ti*2+1])/2;
	}
	
	public static int getRZ(int st,int p) {
		return m_az[getIndex(st,p)];
	}

	public static int getRY(int st,int p) {
		return m_ay[getIndex(st,p)];
	}

	public static int getRX(int st,int p) {
		return m_ax[getIndex(st,p)];
	}
	
	public static int getRI(int st,int p) {
		return m_ari[getIndex(st,p)];
	}

	public static long getRP(int st,int p) {
		return m_arp[getIndex(st,p)];
	}
	
	public static int[] getRYX(int st,int p) {
		return Rail.getPosRYX(getRailIndex(st,p),um2cm(getRailPos(st,p)));
	}

	public static int getRailIndex(int st,int p) {
		return m_ari[getIndex(st,p)];
	}

	public static long getRailPos(int st,int p) {
		return m_arp[getIndex(st,p)];
	}
		
	public static int getRSIndex(int st,int n) {
		var i=0;
		
		// Walks n next links; n equal to the chain length yields -1, which getIndex and its
		// callers treat as the end of the chain.
		for(i=0;i<n;i++) {
			st=m_ac[st*2+1];
		}
		return st;
	}
	
	public static int[] getCollision(int a,int b) {
		var ri=0;
		var ti=0;
		int[] hit=null;
		
		for(var i=0;(ri=getIndex(a,i))!=-1;i++) {
			for(var k=0;(ti=getIndex(b,k))!=-1;k++) {
				// A hit needs the same cell and heights less than 8 apart; the first pair found is
				// returned as {my, mx, a, b}.
				if(m_amy[ri]==m_amy[ti] && m_amx[ri]==m_amx[ti] && TUJLib.abs(m_az[ri]-m_az[ti])<8) {
					hit=new int[4];
					hit[0]=m_amy[ri];
					hit[1]=m_amx[ri];
					hit[2]=a;
					hit[3]=b;
					return hit;
				}
			}
		}
		return null;
	}
	
	public static int getP_MYX(int st,int my,int mx) {
		var rs=0;
		int i=0;
		int fr=0;
		
		for(rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			fr=getFR_MYX(rs,my,mx);
			if(fr!=-1) {
				// Counts 2 for each earlier car plus 0 or 1 for the matching end.
				return i+fr;
			}
			i+=2;
		}
		return -1;
	}
	
	public static int getFR_MYX(int rs,int my,int mx) {
		if(isMYX_f(rs,my,mx)!=0) {
			return 0;
		}
		if(isMYX_r(rs,my,mx)!=0) {
			return 1;
		}
		return -1;
	}
	
	public static int[] getVectorYX(int st,int n) {
		return TUJLib.subVector(getRYX(st,n*2),getRYX(st,n*2+1));
	}
	
	public static byte isElevated(int rs) {
		byte r;
		
		if(m_az[rs*2]==0 && m_az[rs*2+1]==0) {
			r=0;
		} else {
			r=1;
		}
		return r;
	}
	
	public static byte isElevated_st(int st) {
		for(var rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			if(isElevated(rs)!=0) {
				return 1;
			}
		}
		return 0;
	}
	
	public static byte isMYX(int st,int my,int mx) {
		var rs=0;
		
		for(rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			if(isMYX_rs(rs,my,mx)!=0) {
				return 1;
			}
		}
		return 0;
	}
		
	public static byte isMYX_rs(int rs,int my,int mx) {
		byte r;
		
		if(isMYX_f(rs,my,mx)!=0 || isMYX_r(rs,my,mx)!=0) {
			r=1;
		} else {
			r=0;
		}
		return r;
	}
	
	public static byte isMYX_f(int rs,int my,int mx) {
		byte r;
		
		if(m_amy[rs*2 ]==my && m_amx[rs*2 ]==mx) {
			r=1;
		} else {
			r=0;
		}
		return r;
	}
	
	public static byte isMYX_r(int rs,int my,int mx) {
		byte r;
		
		if(m_amy[rs*2+1]==my && m_amx[rs*2+1]==mx) {
			r=1;
		} else {
			r=0;
		}
		return r;
	}
	
	public static byte isValid(int n) {
		byte r;
		
		if(n<0 || size()<=n) {
			r=0;
		} else if(m_ac[n*2]==-2) {
			r=0;
		} else {
			r=1;
		}
		return r;
	}
	
	public static byte moveRail(int ti,int st,int rb) {
		var ri=m_ari[st*2];
		var rp=m_arp[st*2];
		
		m_ari[st*2 ]=(short)rb;
		// Places the first end on rb with its position shifted by rb's length; the trial claim
		// with bs=0 undoes the move if another train holds a section.
		m_arp[st*2 ]=m_arp[st*2 ]+Rail.length_um(rb&4095);
		if(setHeisoku(ti,st,0)==0) {
			m_ari[st*2 ]=ri;
			m_arp[st*2 ]=rp;
			return 0;
		}
		// On success, the train's sections are released and claimed anew for the new layout.
		Heisoku.delTrain(ti);
		setHeisoku(ti,st,1);
		return 1;
	}
	
	public static void remove(int st) {
		for(var rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			remove_rs(rs);
		}
	}
	
	public static void remove_rs(int rs) {
		m_ac[rs*2]=-2;
	}
	
	public static byte setHeisoku(int ti,int st,byte bs) {
		var rs=0;
		
		for(rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			// Stops at the first car that fails, so with bs nonzero the earlier cars keep their
			// claims.
			if(setHeisoku_rs(ti,rs,bs)==0) {
				return 0;
			}
		}
		return 1;
	}
	
	public static byte setHeisoku_rs(int ti,int rs,byte bs) {
		int h=0;
		
		// Gets the sections of the rails under both ends, with the flag bits masked off.
		var g=Rail.m_iHS[m_ari[rs*2  ]&4095];
		h =Rail.m_iHS[m_ari[rs*2+1]&4095];
		
		if(Heisoku.m_ti[g]!=-1 && Heisoku.m_ti[g]!=ti) {
			return 0;
		}
		if(Heisoku.m_ti[h]!=-1 && Heisoku.m_ti[h]!=ti) {
			return 0;
		}
		if(bs!=0) {
			Heisoku.m_ti[g]=(short)ti;
			Heisoku.m_ti[h]=(short)ti;
			Heisoku.renewSignal(g);
			Heisoku.renewSignal(h);
		}
		return 1;
	}
	
	public static byte renewMYX(int st) {
		var rs=0;
		
		renewRZYX(st);
		byte r=0;
		for(rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			r|=renewMYX_rs(rs);
		}
		return r;
	}
	
	public static byte renewMYX_rs(int rs) {
		int i=0;
		int y=0;
		int x=0;
		int my=0;
		int mx=0;
		int ti=0;
		byte r=0;
		
		for(ti=0;ti<2;ti++) {
			i=rs*2+ti;
			my=m_ay[i]/100;
			mx=m_ax[i]/100;
			// An end lying exactly on a 100-unit line in y or x keeps its previous cell; e.g.
			// y=250 gives cell 2, while y=300 is skipped.
			if(my*100==m_ay[i] || mx*100==m_ax[i]) {
				continue;
			}
			y=m_amy[i];
			x=m_amx[i];
			m_amy[i]=(short)my;
			m_amx[i]=(short)mx;
			if(y!=m_amy[i] || x!=m_amx[i]) {
				r=1;
			}
		}
		
		return r;
	}
	
	public static void renewRZYX(int st) {
		for(var rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			renewRZYX_rs(rs);
		}
	}
	
	public static void renewRZYX_rs(int rs) {
		var ti=0;
		var cm=0;
		var i=0;
		
		for(ti=0;ti<2;ti++) {
			i=rs*2+ti;
			cm=um2cm(m_arp[i]);
			m_az[i]=Rail.getPosRZ(m_ari[i],cm);
			m_ay[i]=Rail.getPosRY(m_ari[i],cm);
			m_ax[i]=Rail.getPosRX(m_ari[i],cm);
		}
	}
	
	public static int reverse(int st,int ti) {
		var rs=0;
		int[] rsa=null;
		
		// A negative first-end position is settled first by advancing with that negative length,
		// which pushes every end forward.
		if(m_arp[st*2]<0) {
			advance(Train.m_re[ti],m_arp[st*2],ti);
		}
		rsa=getAllRS(st);
		// Reverses the chain order, then for each end flips the direction bit, mirrors the
		// position against the rail length, and swaps the two ends.
		st=setAllRS_r(rsa);
		for(rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			reverse_main(rs*2  );
			reverse_main(rs*2+1);
			reverseRIRP(rs);
		}
		return st;
	}
	
	public static void reverse_main(int a) {
		m_ari[a]=(short)(m_ari[a]^16384);
		m_arp[a]=Rail.length_um(m_ari[a]&4095)-m_arp[a];
	}
	
	public static void reverseRIRP(int rs) {
		short ri;
		long rp;
		
		rs=rs*2;
		ri=m_ari[rs  ];
		m_ari[rs  ]=m_ari[rs+1];
		m_ari[rs+1]=ri;
		rp=m_arp[rs  ];
		m_arp[rs  ]=m_arp[rs+1];
		m_arp[rs+1]=rp;
	}
	
	public static int setAllRS(int[] rsa) {
		var prev=-1;
		int i=0;
		var ac=0;
		
		for(i=0;i<rsa.Length;i++) {
			// Points each slot's back link at the previous array element, and that element's next
			// link at this slot.
			ac=rsa[i]*2;
			m_ac[ac]=(short)prev;
			prev=rsa[i];
			if(m_ac[ac]==-1) {
				continue;
			}
			m_ac[m_ac[ac]*2+1]=(short)rsa[i];
			m_ac[ac+1]=-1;
		}
		return rsa[0];
	}
	
	public static int setAllRS_r(int[] rsa) {
		return setAllRS(TUJLib.arrayreverse(rsa));
	}
	
	public static int um2cm(long um) {
		// Divides by 1152*1000*10*20 = 230400000.
		return (int)(um/1152L/1000L/10L/20L);
	}
	
	public static void resize(int i) {
		m_ac=TUJLib.arrayresize(m_ac,i*2,-2);
		m_ari=TUJLib.arrayresize(m_ari,i*2);
		m_arp=TUJLib.arrayresize(m_arp,i*2);
		m_amy=TUJLib.arrayresize(m_amy,i*2);
		m_amx=TUJLib.arrayresize(m_amx,i*2);
		m_az=TUJLib.arrayresize(m_az,i*2);
		m_ay=TUJLib.arrayresize(m_ay,i*2);
		m_ax=TUJLib.arrayresize(m_ax,i*2);
	}
	
	public static void setTrain(int st,int rb,int y,int x) {
		var rs=0;
		long rp=0L;
		
		// The offsets are 49.5, 99 and 100 times the um2cm divisor: the first end starts behind
		// the point, each car's second end follows its first, and each car starts after the one
		// before.
		rp=Rail.getPos_cm_yx(rb,y,x)*1152L*1000L*200L-11404800000L;
		for(rs=st;rs!=-1;rs=m_ac[rs*2+1]) {
			m_ari[rs*2  ]=(short)rb;
			m_ari[rs*2+1]=(short)rb;
			m_arp[rs*2  ]=rp;
			m_arp[rs*2+1]=rp+22809600000L;
			rp=rp+23040000000L;
		}
	}

	public static int size() {
		return m_ac.Length/2;
	}
}
