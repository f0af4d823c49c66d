/// <summary>
/// Keeps a table of 3D line segments in parallel static arrays indexed by slot, where a slot whose
/// two ends share the same y and x counts as free and is reused by add_main before the arrays grow,
/// up to 4095 slots. Many methods take a reference whose low 12 bits are the slot and whose
/// 0x004000 bit reads the segment from its To end toward its From end, flipping start, end,
/// vectors, signals and positions. Adding, extending, splitting and erasing keep the group numbers
/// in m_iHS, the signals at each end and the antennas at joints in step through Signal, Antenna,
/// Form and FoBuild. Lengths are cached in cm, and positions along a segment also use a finer scale
/// of 230,400,000 per cm.
/// </summary>
internal class Rail
{
    /// <summary>
    /// From-end z per slot, held as short, so z values passed in are truncated to 16 bits; m_iTZ
    /// does the same for the To end.
    /// </summary>
    public static short[] m_iFZ;
    public static int[] m_iFY;
    public static int[] m_iFX;
    public static short[] m_iTZ;
    public static int[] m_iTY;
    public static int[] m_iTX;
    /// <summary>
    /// Group number per slot, -1 for none; segments joined one-to-one end to end come to share a
    /// value through getHeisoku and changeHeisoku.
    /// </summary>
    public static short[] m_iHS;
    /// <summary>
    /// Signal id at the From end, -1 when none; references without the 0x004000 bit read and write
    /// this array.
    /// </summary>
    public static short[] m_iSS;
    /// <summary>
    /// Signal id at the To end, -1 when none; references with the 0x004000 bit read and write this
    /// array.
    /// </summary>
    public static short[] m_iSE;
    /// <summary>
    /// Cached 3D length in cm per slot; 0 means not yet computed, so division and erase set 0 to
    /// force a fresh value.
    /// </summary>
    public static int[] m_iLenC;
    /// <summary>
    /// Antenna.move is tried with the ends in the given order and, when it returns a negative
    /// value, in reverse order. The segment is then merged into an existing one through extend when
    /// that succeeds, and only otherwise gets a slot of its own; the result is the slot used, or -1
    /// when the table is full.
    /// </summary>
    public static int add(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        if (Antenna.move(fz, fy, fx, tz, ty, tx) < 0)
        {
            Antenna.move(tz, ty, tx, fz, fy, fx);
        }
        int resEx = Rail.extend(fz, fy, fx, tz, ty, tx);
        if (0 <= resEx)
        {
            return resEx;
        }
        else
        {
            return Rail.add_main(fz, fy, fx, tz, ty, tx);
        }
    }
    public static int add_main(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        // Find the first free slot; erased slots fail isValid, so they are reused before the
        // arrays grow.
        int nb = 0;
        while (nb < Rail.size())
        {
            if (Rail.isValid(nb) == 0)
            {
                break;
            }

            nb = nb + 1;
        }

        // No free slot: grow by exactly one. resize refuses sizes of 4096 or more, so once 4095
        // slots are in use this returns -1.
        if (nb == Rail.size())
        {
            if (Rail.resize(nb + 1) == 0)
            {
                return -1;
            }
        }

        // length_cm can swap m_iLenC for a fresh array, so its length is brought back up to size()
        // before it is indexed here.
        Rail.checkSize();
        Rail.m_iFZ[nb] = (short)fz;
        Rail.m_iFY[nb] = fy;
        Rail.m_iFX[nb] = fx;
        Rail.m_iTZ[nb] = (short)tz;
        Rail.m_iTY[nb] = ty;
        Rail.m_iTX[nb] = tx;
        // getHeisoku finds neighbours through the coordinates just stored, so it must run after
        // them; it takes a neighbour's group and may merge the two neighbours' groups.
        Rail.m_iHS[nb] = (short)Rail.getHeisoku(nb);
        // A new segment starts with no signals and an uncached length.
        Rail.m_iSS[nb] = -1;
        Rail.m_iSE[nb] = -1;
        Rail.m_iLenC[nb] = 0;
        return nb;
    }
    public static void addSignal(int nb)
    {
        // A signal is created only when the end named by reference nb has none, so repeated calls
        // add at most one.
        if (Rail.getSignal(nb) == -1)
        {
            Rail.setSignal(nb, Signal.add());
        }
    }
    public static void checkSize()
    {
        if (Rail.m_iLenC.Length < Rail.size())
        {
            Rail.m_iLenC = TUJLib.arrayresize(Rail.m_iLenC, Rail.size());
        }
    }
    public static int diffAngleYX360(int n0, int n1)
    {
        return TUJLib.diffAngle360(Rail.getAngleYX360(n0), Rail.getAngleYX360(n1));
    }
    /// <summary>
    /// Splits slot n at (z,y,x) into n, running from its From end to the point, and a new slot from
    /// the point to the old To end. Returns -1 with nothing changed when the point equals either
    /// end in y and x; whether the point lies on the segment is not checked.
    /// </summary>
    public static int division(int n, int z, int y, int x)
    {
        if (y == Rail.m_iFY[n])
        {
            if (x == Rail.m_iFX[n])
            {
                return -1;
            }
        }

        if (y == Rail.m_iTY[n])
        {
            if (x == Rail.m_iTX[n])
            {
                return -1;
            }
        }

        // The new slot is built from n's old To end before n is shortened; done the other way
        // round, the new slot would run from the point to itself and fail isValid.
        int new_nb = Rail.add_main(z, y, x, Rail.m_iTZ[n], Rail.m_iTY[n], Rail.m_iTX[n]);
        // The piece keeps n's group, overriding whatever getHeisoku chose inside add_main.
        Rail.m_iHS[new_nb] = Rail.m_iHS[n];
        Rail.m_iTZ[n] = (short)z;
        Rail.m_iTY[n] = y;
        Rail.m_iTX[n] = x;
        // n changed length, so its cached length is cleared and length_um below recomputes it.
        Rail.m_iLenC[n] = 0;
        Rail.m_iSS[new_nb] = -1;
        // The old To-end signal moves to the new piece's To end, the same point; m_iSE[n] has to
        // be read here before the next step clears it.
        Rail.setSignal(new_nb, (byte)1, (int)Rail.m_iSE[n]);
        Rail.setSignal(n, (byte)1, -1);
        Form.checkRail(n, Rail.length_um(n), new_nb);
        // FoBuild entries bound to n are rebound to what searchIndexM finds in their map cell,
        // which is negative when the cell holds no segment or several.
        int wi = 0;
        while (wi < FoBuild.size())
        {
            if (FoBuild.isValid(wi))
            {
                if (FoBuild.m_ri[wi] == n)
                {
                    FoBuild.m_ri[wi] = (short)Rail.searchIndexM(FoBuild.m_my[wi], FoBuild.m_mx[wi]);
                }
            }

            wi = wi + 1;
        }

        return new_nb;
    }
    public static void division(int z, int y, int x)
    {
        // Every segment passing through the point is split there.
        int[] nb_arr = Rail.getAll_RZYX(z, y, x);
        int i = 0;
        while (i < nb_arr.Length)
        {
            Rail.division(nb_arr[i], z, y, x);
            i = i + 1;
        }
    }
    public static int extend(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int resEx = 0;
        int[] v = new int[3];
        // Direction from the From point to the To point, passed through TUJLib.reduction so it can
        // be compared with the reduced direction of an existing segment.
        v[0] = tz - fz;
        v[1] = ty - fy;
        v[2] = tx - fx;
        TUJLib.reduction(v);
        // First try to stretch a segment ending at the From point out to the To point, then one
        // ending at the To point out to the From point; the result is the stretched slot or -1.
        int resFirst = Rail.extend_main(v, fz, fy, fx, tz, ty, tx);
        if (-1 != resFirst)
        {
            resEx = resFirst;
        }
        else
        {
            resEx = Rail.extend_main(v, tz, ty, tx, fz, fy, fx);
        }

        return resEx;
    }
    /// <summary>
    /// Moves the only segment end at (fz,fy,fx) to (tz,ty,tx). Gives up with -1 when no segment or
    /// several end there, when TUJLib.compareVector returns 0 for the two directions, or when a
    /// FoBuild entry sits on that segment.
    /// </summary>
    public static int extend_main(int[] v, int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int nb;
        int[] ti_arr = null;
        ti_arr = Rail.getAll_StartEnd(fz, fy, fx);
        if (ti_arr == null)
        {
            return -1;
        }

        if (ti_arr.Length > 1)
        {
            return -1;
        }

        // getAll_StartEnd marks a To-end match with 0x004000, so ti is oriented to start at the
        // point and getVectorZYX(ti) points from it into the segment.
        int ti = ti_arr[0];
        nb = (ti & 0x000FFF);
        if (0 == TUJLib.compareVector(v, TUJLib.reduction(Rail.getVectorZYX(ti))))
        {
            return -1;
        }

        if (FoBuild.searchIndex_Rail(nb) != -1)
        {
            return -1;
        }

        // The point stops being an end of this segment, so its signal there and the antenna at the
        // point are removed.
        Rail.removeSignal(ti);
        Antenna.remove(fz, fy, fx);
        // When exactly one segment already ends at the target, the stretched segment joins it
        // there: the antenna at the target goes and that segment's group is relabelled to nb's
        // group.
        ti_arr = Rail.getAll_StartEnd(tz, ty, tx);
        if (ti_arr != null)
        {
            if (ti_arr.Length == 1)
            {
                Antenna.remove(tz, ty, tx);
                Rail.changeHeisoku(Rail.m_iHS[ti_arr[0] & 0x000FFF], Rail.m_iHS[nb]);
            }
        }

        // The 0x004000 bit says the To end was at the old point, so that end moves; otherwise the
        // From end does.
        if ((ti & 0x004000) != 0)
        {
            Rail.m_iTZ[nb] = (short)tz;
            Rail.m_iTY[nb] = ty;
            Rail.m_iTX[nb] = tx;
        }
        else
        {
            Rail.m_iFZ[nb] = (short)tz;
            Rail.m_iFY[nb] = ty;
            Rail.m_iFX[nb] = tx;
        }

        return nb;
    }
    /// <summary>
    /// Each segment in cell (my,mx) gives two directions 180 apart, both converted by
    /// getAngle16from360, and repeats are dropped; e.g. a segment at 30 contributes the converted
    /// values of 30 and 210.
    /// </summary>
    public static int[] getAllAngle16(int my, int mx)
    {
        int i;
        int[] r_arr = Rail.searchMP(my, mx);
        int[] result = new int[r_arr.Length * 2];
        i = 0;
        while (i < r_arr.Length)
        {
            int ra = Rail.getAngleYX360(r_arr[i]);
            result[i * 2] = TUJLib.getAngle16from360(ra);
            result[i * 2 + 1] = TUJLib.getAngle16from360((ra + 180) % 360);
            i = i + 1;
        }

        return TUJLib.eraseRepeat(result);
    }
    /// <summary>
    /// Segments crossing any side of the rectangle: x=fx, y=fy, x=tx and y=ty. A segment lying
    /// wholly inside without meeting a side is not found.
    /// </summary>
    public static int[] getAll_Region(int fy, int fx, int ty, int tx)
    {
        int[] array_all = TUJLib.composeArray(Rail.getAll_Cross(fy, fx, ty, fx), Rail.getAll_Cross(fy, fx, fy, tx));
        array_all = TUJLib.composeArray(Rail.getAll_Cross(fy, tx, ty, tx), array_all);
        array_all = TUJLib.composeArray(Rail.getAll_Cross(ty, fx, ty, tx), array_all);
        return array_all;
    }
    /// <summary>
    /// Slots of valid segments passing through the point per isPointOnLine, where z of int.MaxValue
    /// matches any nonzero height there; null when none.
    /// </summary>
    public static int[] getAll_RZYX(int z, int y, int x)
    {
        int i;
        int[] arrayres;
        int num_res;
        num_res = 0;
        arrayres = new int[Rail.size()];
        i = 0;
        while (i < Rail.size())
        {
            if (Rail.isValid(i) == 0)
            {
                i = i + 1;
                continue;
            }

            if (Rail.isPointOnLine(i, z, y, x) != 0)
            {
                arrayres[num_res] = i;
                num_res = num_res + 1;
            }

            i = i + 1;
        }

        if (num_res == 0)
        {
            return null;
        }

        return TUJLib.arrayresize(arrayres, num_res);
    }
    /// <summary>
    /// References to valid segments with an end at (y,x), z ignored: a From-end match gives the
    /// slot and a To-end match gives slot + 0x004000, so each reference starts at the point; e.g.
    /// slot 7 ending there gives 16391. A segment matching at its From end is not tested again at
    /// its To end. Null when none.
    /// </summary>
    public static int[] getAll_StartEnd(int y, int x)
    {
        int i;
        int[] arrayres;
        int num_res;
        num_res = 0;
        arrayres = new int[Rail.size()];
        i = 0;
        while (i < Rail.size())
        {
            if (Rail.isValid(i) == 0)
            {
                i = i + 1;
                continue;
            }

            if (Rail.isStart(i, y, x) != 0)
            {
                arrayres[num_res] = i;
                num_res = num_res + 1;
                i = i + 1;
                continue;
            }

            if (Rail.isEnd(i, y, x) != 0)
            {
                arrayres[num_res] = i + 0x004000;
                num_res = num_res + 1;
            }

            i = i + 1;
        }

        if (num_res == 0)
        {
            return null;
        }

        return TUJLib.arrayresize(arrayres, num_res);
    }
    /// <summary>
    /// Same as the (y,x) form, but z must match too.
    /// </summary>
    public static int[] getAll_StartEnd(int z, int y, int x)
    {
        int i;
        int[] arrayres;
        int num_res;
        num_res = 0;
        arrayres = new int[Rail.size()];
        i = 0;
        while (i < Rail.size())
        {
            if (Rail.isValid(i) == 0)
            {
                i = i + 1;
                continue;
            }

            if (Rail.isStart(i, z, y, x) != 0)
            {
                arrayres[num_res] = i;
                num_res = num_res + 1;
                i = i + 1;
                continue;
            }

            if (Rail.isEnd(i, z, y, x) != 0)
            {
                arrayres[num_res] = i + 0x004000;
                num_res = num_res + 1;
            }

            i = i + 1;
        }

        if (num_res == 0)
        {
            return null;
        }

        return TUJLib.arrayresize(arrayres, num_res);
    }
    /// <summary>
    /// A non-null result from TUJLib.getCrossOfSegment counts as a crossing. This returns an empty
    /// array, not null, when nothing crosses.
    /// </summary>
    public static int[] getAll_Cross(int fy, int fx, int ty, int tx)
    {
        int nb;
        int[] arrayres;
        int num_res;
        num_res = 0;
        arrayres = new int[Rail.size()];
        nb = 0;
        while (nb < Rail.size())
        {
            if (Rail.isValid(nb) == 0)
            {
                nb = nb + 1;
                continue;
            }

            if (TUJLib.getCrossOfSegment(fy, fx, ty, tx, Rail.m_iFY[nb], Rail.m_iFX[nb], Rail.m_iTY[nb], Rail.m_iTX[nb]) != null)
            {
                arrayres[num_res] = nb;
                num_res = num_res + 1;
            }

            nb = nb + 1;
        }

        return TUJLib.arrayresize(arrayres, num_res);
    }
    public static float getAngle(int n)
    {
        return TUJLib.getAngle(Rail.getVectorY(n), Rail.getVectorX(n));
    }
    /// <summary>
    /// Slope: TUJLib.getAngle of the height change against the 3D length in cm.
    /// </summary>
    public static float getAngleZ(int nb)
    {
        return TUJLib.getAngle(Rail.getVectorZ(nb), Rail.length_cm(nb));
    }
    public static int getAngleYX360(int n, int y, int x)
    {
        return TUJLib.getAngleYX360(Rail.getVectorYX(n, y, x));
    }
    public static int getAngleYX360(int n, int[] yx)
    {
        return TUJLib.getAngleYX360(Rail.getVectorYX(n, yx));
    }
    public static int getAngleYX360(int n)
    {
        return TUJLib.getAngleYX360(Rail.getVectorYX(n));
    }
    /// <summary>
    /// Antenna index at the end point of the reference, the To end for a plain one and the From end
    /// with 0x004000; changeHeisokuOne treats -1 as no antenna.
    /// </summary>
    public static int getAntenna(int nb)
    {
        return Antenna.searchIndex(Rail.getEndRZYX(nb));
    }
    /// <summary>
    /// -2 when searchMP gives null; otherwise the first index Form.getIndex_Rail returns for a
    /// segment in the cell at the position of the cell centre, or -1.
    /// </summary>
    public static int getForm(int y, int x)
    {
        int nb;
        int[] arr = Rail.searchMP(y, x);
        if (arr == null)
        {
            return -2;
        }

        nb = 0;
        while (nb < arr.Length)
        {
            int rpx;
            int nbb = arr[nb];
            rpx = Form.getIndex_Rail(nbb, Rail.getRP_MYX(nbb, y, x));
            if (rpx != -1)
            {
                return rpx;
            }

            nb = nb + 1;
        }

        return -1;
    }
    /// <summary>
    /// Centre of the FoBuild entry's cell on its rail, as the midpoint of the rail's entry and exit
    /// points in that cell.
    /// </summary>
    public static int[] getFoBuildRYX(int n)
    {
        return Rail.getPosMC(FoBuild.getRail(n), FoBuild.getMY(n), FoBuild.getMX(n));
    }
    public static int getFoBuildAngleYX360(int fb)
    {
        return Rail.getAngleYX360(FoBuild.getRail(fb));
    }
    public static int[] getFormRZYX(int fo)
    {
        // The two end positions of the form are joined into six values, z,y,x then z,y,x.
        return TUJLib.arrayadd(Rail.getPosRZYX_um_Form(fo, 0), Rail.getPosRZYX_um_Form(fo, 1));
    }
    public static int[] getFormRZYX(int z, int y, int x)
    {
        return Rail.getFormRZYX(FoBuild.searchFoIndex(z, y, x));
    }
    public static int getHS(int rn)
    {
        // Accepts a reference; the mask drops the 0x004000 bit.
        return Rail.m_iHS[rn & 0x003FFF];
    }
    /// <summary>
    /// Turns the first two entries from coordinates into map cell numbers in place, cells being 100
    /// wide as in searchMP; e.g. 250 becomes 2. The array passed in is changed and returned.
    /// </summary>
    public static int[] toMYX(int[] a)
    {
        a[0] = a[0] / 100;
        a[1] = a[1] / 100;
        return a;
    }
    public static long getFoBuildLength(int fb)
    {
        // 2.304e10 is 100 times the 230,400,000 per cm used by length_um, divided by FastMath.cos
        // of the rail angle folded into 0..45; e.g. 100 folds to 10, 80 to 10, and 135 stays 45.
        int angle = Rail.getFoBuildAngleYX360(fb);
        angle = angle % 90;
        if (angle > 45)
        {
            angle = 90 - angle;
        }

        return (long)(2.304e+10 / FastMath.cos(angle));
    }
    public static long getFormTotalLength(int fo)
    {
        // Sums getFoBuildLength over every valid FoBuild entry belonging to form fo.
        long form_total_length = 0;
        int wi = FoBuild.size() - 1;
        while (wi >= 0)
        {
            if (FoBuild.isValid(wi))
            {
                if (FoBuild.m_fo[wi] == fo)
                {
                    form_total_length = form_total_length + Rail.getFoBuildLength(wi);
                }
            }

            wi = wi - 1;
        }

        return form_total_length;
    }
    /// <summary>
    /// Chooses a group for slot n from its neighbours across the To end (plain reference) and the
    /// From end (flipped reference). When both exist, the From-side neighbour's group is relabelled
    /// everywhere to the To-side group, so the call can merge groups. -1 when no end joins exactly
    /// one other segment or the neighbours have no group.
    /// </summary>
    public static int getHeisoku(int n)
    {
        int res = -1;
        int nr = Rail.searchNext(n);
        if (nr >= 0)
        {
            res = Rail.m_iHS[nr & 0x000FFF];
        }

        nr = Rail.searchNext(n ^ 0x004000);
        if (nr >= 0)
        {
            if (res != -1)
            {
                Rail.changeHeisoku(Rail.m_iHS[nr & 0x000FFF], res);
            }
            else
            {
                res = Rail.m_iHS[nr & 0x000FFF];
            }
        }

        return res;
    }
    /// <summary>
    /// Frees each listed slot: removes both signals, updates the antenna at each end, then sets y
    /// and x of both ends to -1 so isValid fails and add_main can reuse the slot; z and m_iHS stay
    /// as they were. Null means nothing to do.
    /// </summary>
    public static void erase(int[] a)
    {
        if (a == null)
        {
            return;
        }

        int wi = 0;
        while (wi < a.Length)
        {
            int rn = a[wi];
            Signal.remove(Rail.m_iSS[rn]);
            Signal.remove(Rail.m_iSE[rn]);
            // The slot being erased is still counted, so more than one hit means another segment
            // also ends here and an antenna is added; otherwise the antenna at this end is
            // removed.
            if (Rail.getAll_StartEnd((int)Rail.m_iFZ[rn], Rail.m_iFY[rn], Rail.m_iFX[rn]).Length > 1)
            {
                Antenna.add(0, Rail.m_iFZ[rn], Rail.m_iFY[rn], Rail.m_iFX[rn]);
            }
            else
            {
                Antenna.remove((int)Rail.m_iFZ[rn], Rail.m_iFY[rn], Rail.m_iFX[rn]);
            }

            if (Rail.getAll_StartEnd((int)Rail.m_iTZ[rn], Rail.m_iTY[rn], Rail.m_iTX[rn]).Length > 1)
            {
                Antenna.add(0, Rail.m_iTZ[rn], Rail.m_iTY[rn], Rail.m_iTX[rn]);
            }
            else
            {
                Antenna.remove((int)Rail.m_iTZ[rn], Rail.m_iTY[rn], Rail.m_iTX[rn]);
            }

            Rail.m_iTX[rn] = -1;
            Rail.m_iTY[rn] = -1;
            Rail.m_iFX[rn] = -1;
            Rail.m_iFY[rn] = -1;
            Rail.m_iLenC[rn] = 0;
            wi = wi + 1;
        }
    }
    public static int eraseHeisoku(int my, int mx)
    {
        // Uses the first segment found in the cell; -1 when searchMP gives null.
        int[] arr = Rail.searchMP(my, mx);
        if (arr == null)
        {
            return -1;
        }

        return Rail.eraseHeisoku(arr[0]);
    }
    /// <summary>
    /// Dissolves group m_iHS[n]: its valid members go to -1 and lose signals and antennas at their
    /// joints. Then every slot still at -1 gets a group from getHeisoku, pass after pass, until a
    /// pass assigns none. A pass that continues turns at least one -1 into another value and
    /// nothing sets -1 again, so the loop ends. Returns the dissolved group number.
    /// </summary>
    public static int eraseHeisoku(int n)
    {
        int nb;
        int flag_continue;
        int val = Rail.m_iHS[n];
        nb = 0;
        while (nb < Rail.size())
        {
            if (Rail.isValid(nb) == 0)
            {
                nb = nb + 1;
                continue;
            }

            if (Rail.m_iHS[nb] == val)
            {
                Rail.setHS(nb, -1);
                Rail.eraseSignalAntenna(nb);
            }

            nb = nb + 1;
        }

        flag_continue = 1;
        while (flag_continue != 0)
        {
            flag_continue = 0;
            nb = 0;
            while (nb < Rail.size())
            {
                if (Rail.m_iHS[nb] == -1)
                {
                    Rail.m_iHS[nb] = (short)Rail.getHeisoku(nb);
                    if (Rail.m_iHS[nb] != -1)
                    {
                        flag_continue = 1;
                    }
                }

                nb = nb + 1;
            }
        }

        return val;
    }
    /// <summary>
    /// For each end of n that joins exactly one other segment, clears the signals both segments
    /// hold at that joint.
    /// </summary>
    public static void eraseSignalAntenna(int n)
    {
        int nr = Rail.searchNext(n);
        if (nr >= 0)
        {
            Rail.eraseSignalAntenna_main(n, nr);
        }

        nr = Rail.searchNext(n ^ 0x004000);
        if (nr >= 0)
        {
            Rail.eraseSignalAntenna_main(n ^ 0x004000, nr);
        }
    }
    public static void eraseSignalAntenna(int z, int y, int x)
    {
        Rail.removeSignal(z, y, x);
        Antenna.remove(z, y, x);
    }
    /// <summary>
    /// nb and tb both end at the shared joint, so flipping the 0x004000 bit picks the signal stored
    /// at that end of each; the antenna removed is the one at getStartZYX(nb).
    /// </summary>
    public static void eraseSignalAntenna_main(int nb, int tb)
    {
        Rail.removeSignal(nb ^ 0x004000);
        Rail.removeSignal(tb ^ 0x004000);
        Antenna.remove(Rail.getStartZYX(nb));
    }
    /// <summary>
    /// Relabels group f as t in every slot, free ones included.
    /// </summary>
    public static void changeHeisoku(int f, int t)
    {
        int nb = 0;
        while (nb < Rail.size())
        {
            if (Rail.m_iHS[nb] == f)
            {
                Rail.setHS(nb, t);
            }

            nb = nb + 1;
        }
    }
    /// <summary>
    /// Walks from slot f along segments that meet one-to-one, setting each one's group to t; o is
    /// the neighbour not to walk toward. searchNext across the current To end gives the next
    /// segment unless it is the one just left, and then the walk leaves through the From end. It
    /// stops at a dead end or junction, at an antenna on the joint just crossed, or on coming back
    /// to f around a loop.
    /// </summary>
    public static void changeHeisokuOne(int f, int t, int o)
    {
        byte flag_reverse;
        int nb;
        int org = (f = f & 0x003FFF);
        // A negative o such as -1 or -2 masks to 0x3FFF or 0x3FFE, above any slot index, so it
        // never matches a real neighbour.
        int nbox = o & 0x003FFF;
        while (true)
        {
            Rail.setHS(f, t);
            nb = Rail.searchNext(f);
            if ((nb & 0x000FFF) == nbox)
            {
                flag_reverse = (byte)1;
            }
            else
            {
                flag_reverse = (byte)0;
            }

            nbox = f;
            if (flag_reverse != 0)
            {
                f = Rail.searchNext(f | 0x004000);
            }
            else
            {
                f = nb;
            }

            if (f < 0)
            {
                break;
            }

            // The reference from searchNext ends at the joint just crossed, so this checks that
            // joint; the segment beyond an antenna keeps its group.
            if (Rail.getAntenna(f) != -1)
            {
                break;
            }

            f = f & 0x003FFF;
            if (org == f)
            {
                break;
            }
        }
    }
    /// <summary>
    /// Sets group t on slot f and on the chains running out of both its ends. a and b are the
    /// neighbours at the To and From ends, and each walk is told to avoid the other side. m_iHS[f]
    /// is put back before the second walk, which sets it to t again at its first step. With no
    /// usable neighbour at either end only f changes.
    /// </summary>
    public static void changeHeisokuOne(int f, int t)
    {
        int h = Rail.m_iHS[f];
        int a = Rail.searchNext(f);
        int b = Rail.searchNext(f ^ 0x004000);
        if (a >= 0)
        {
            Rail.changeHeisokuOne(f, t, b);
        }

        if (b >= 0)
        {
            Rail.setHS(f, h);
            Rail.changeHeisokuOne(f, t, a);
        }

        if (a < 0 && b < 0)
        {
            Rail.setHS(f, t);
        }
    }
    public static int[] getPosRZYX(int nb, int l)
    {
        return TUJLib.addVector(Rail.getStartZYX(nb), Rail.getVectorZYX(nb), l);
    }
    public static int getPosRZ(int nb, int l)
    {
        // Integer z at l cm along the reference: start z plus the z change times l over the 3D
        // length, multiplied before dividing; e.g. start 0, change 50, length 200, l 100 gives 25.
        return Rail.getSZ(nb) + Rail.getVectorZ(nb) * l / Rail.length_cm(nb);
    }
    public static int getPosRY(int nb, int l)
    {
        return Rail.getSY(nb) + Rail.getVectorY(nb) * l / Rail.length_cm(nb);
    }
    public static int getPosRX(int nb, int l)
    {
        return Rail.getSX(nb) + Rail.getVectorX(nb) * l / Rail.length_cm(nb);
    }
    public static int[] getPosRZYX_um(int nb, long p)
    {
        // p is in the fine scale; dividing by 20, 10, 1000 and 1152, 230,400,000 in all, turns it
        // back into cm before TUJLib.addVector_f places the point.
        return TUJLib.addVector_f(Rail.getStartZYX(nb), Rail.getVectorZYX(nb), (float)((float)p / 20.0 / 10.0 / 1000.0 / 1152.0));
    }
    public static int[] getPosRZYX_um_Form(int fi, int i)
    {
        return Rail.getPosRZYX_um(Form.getRI(fi, i), Form.getRP(fi, i));
    }
    public static int[] getPosRYX(int nb, int l)
    {
        return TUJLib.addVector(Rail.getStartRYX(nb), Rail.getVectorYX(nb), l);
    }
    public static int getPosZ(int nb, int l)
    {
        int st = Rail.getSZ(nb);
        int fin = Rail.getEZ(nb);
        // Same interpolation as getPosRZ, done in floating point and truncated to int.
        return st + (int)(((double)(float)fin - (double)(float)st) * (float)l / (float)Rail.length_cm(nb & 0x000FFF));
    }
    /// <summary>
    /// Straight 3D distance in cm from the start of the reference to the point, -1 for an invalid
    /// slot; the point is not checked to lie on the segment.
    /// </summary>
    public static int getPos_cm(int nb, int z, int y, int x)
    {
        int[] a = Rail.getStartZYX(nb);
        if (a == null)
        {
            return -1;
        }

        return TUJLib.getLength(a[0], a[1], a[2], z, y, x);
    }
    public static int getPos_cm_yx(int nb, int y, int x)
    {
        // z is interpolated from y and x by getZ before measuring.
        return Rail.getPos_cm(nb, Rail.getZ(nb & 0x000FFF, y, x), y, x);
    }
    /// <summary>
    /// Horizontal distance only, from the start of the reference.
    /// </summary>
    public static int getPos_h_cm(int nb, int y, int x)
    {
        int[] a = Rail.getStartRYX(nb);
        if (a == null)
        {
            return -1;
        }

        return TUJLib.getLength(a[0], a[1], y, x);
    }
    public static long getPos_um(int nb, int z, int y, int x)
    {
        int[] a = new int[3];
        a[0] = z;
        a[1] = y;
        a[2] = x;
        return Rail.getPos_um(nb, a);
    }
    /// <summary>
    /// Distance in the fine scale: TUJLib.getLength_f in cm times 230,400,000, truncated to long;
    /// -1 for an invalid slot.
    /// </summary>
    public static long getPos_um(int nb, int[] zyx)
    {
        int[] a = Rail.getStartZYX(nb);
        if (a == null)
        {
            return -1;
        }

        return (long)(TUJLib.getLength_f(a, zyx) * 20.0 * 10.0 * 1000.0 * 1152.0);
    }
    public static long getPos_um_ryx(int nb, int y, int x)
    {
        return Rail.getPos_um(nb, Rail.getZ(nb & 0x000FFF, y, x), y, x);
    }
    /// <summary>
    /// Entry and exit points of segment n in cell (my,mx), whose square runs from my*100 to
    /// (my+1)*100. TUJLib.getCrossOfRect gives each hit as a divisor followed by y and x numerators
    /// in t[0..2], t[3..5] and t[6..8]; if the first two hits coincide, as at a corner, the third
    /// serves as the exit. Heights come from getZ, giving z1,y1,x1,z2,y2,x2.
    /// </summary>
    public static int[] getPosR_M(int n, int my, int mx)
    {
        long[] t = TUJLib.getCrossOfRect(my * 100, mx * 100, (my + 1) * 100, (mx + 1) * 100, Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n]);
        int[] res = new int[6];
        res[1] = (int)(t[1] / t[0]);
        res[2] = (int)(t[2] / t[0]);
        res[4] = (int)(t[4] / t[3]);
        res[5] = (int)(t[5] / t[3]);
        if (res[1] == res[4])
        {
            if (res[2] == res[5])
            {
                res[4] = (int)(t[7] / t[6]);
                res[5] = (int)(t[8] / t[6]);
            }
        }

        res[0] = Rail.getZ(n, res[1], res[2]);
        res[3] = Rail.getZ(n, res[4], res[5]);
        return res;
    }
    public static int[] getPosM_cm(int n, int my, int mx)
    {
        int[] res = new int[2];
        int[] cto = Rail.getPosR_M(n, my, mx);
        res[0] = Rail.getPos_cm(n, cto[0], cto[1], cto[2]);
        res[1] = Rail.getPos_cm(n, cto[3], cto[4], cto[5]);
        return res;
    }
    public static long[] getPosM_um(int n, int my, int mx)
    {
        long[] res = new long[2];
        int[] cto = Rail.getPosR_M(n, my, mx);
        res[0] = Rail.getPos_um(n, cto[0], cto[1], cto[2]);
        res[1] = Rail.getPos_um(n, cto[3], cto[4], cto[5]);
        return res;
    }
    public static int[] getPosMC(int n, int my, int mx)
    {
        int[] cto = null;
        int[] s = null;
        cto = Rail.getPosR_M(n, my, mx);
        if (cto == null)
        {
            return null;
        }

        s = new int[3];
        // Each component of the midpoint is halved with integer division.
        s[0] = (cto[0] + cto[3]) / 2;
        s[1] = (cto[1] + cto[4]) / 2;
        s[2] = (cto[2] + cto[5]) / 2;
        return s;
    }
    /// <summary>
    /// Average of the entry and exit distances in cm; e.g. 120 and 220 give 170.
    /// </summary>
    public static int getPosMC_cm(int n, int my, int mx)
    {
        int[] c = Rail.getPosM_cm(n, my, mx);
        if (c == null)
        {
            return -1;
        }

        return (c[0] + c[1]) / 2;
    }
    public static long getPosMC_um(int n, int my, int mx)
    {
        long[] c = Rail.getPosM_um(n, my, mx);
        if (c == null)
        {
            return -1L;
        }

        return (c[0] + c[1]) / 2L;
    }
    /// <summary>
    /// End point of a reference: To end for a plain slot, From end with 0x004000; the slot is not
    /// checked for validity.
    /// </summary>
    public static int[] getEndZYX(int nb)
    {
        int[] arr = new int[3];
        int rn = nb & 0x000FFF;
        if ((nb & 0x004000) == 0)
        {
            arr[0] = Rail.m_iTZ[rn];
            arr[1] = Rail.m_iTY[rn];
            arr[2] = Rail.m_iTX[rn];
        }
        else
        {
            arr[0] = Rail.m_iFZ[rn];
            arr[1] = Rail.m_iFY[rn];
            arr[2] = Rail.m_iFX[rn];
        }

        return arr;
    }
    /// <summary>
    /// Converts rp, measured from the From end, into a position measured from the start of
    /// reference nbr; e.g. with length_cm 10 (2,304,000,000 in the fine scale) and rp 500,000,000,
    /// a flipped reference gives 1,804,000,000.
    /// </summary>
    public static long getRP(int nbr, long rp)
    {
        if ((nbr & 0x004000) == 0)
        {
            return rp;
        }
        else
        {
            return Rail.length_um(nbr & 0x000FFF) - rp;
        }
    }
    public static long getRP_MYX(int n, int y, int x)
    {
        // Fine-scale position of the centre of cell (y,x), at y*100+50 and x*100+50, with z from
        // getZ.
        return Rail.getPos_um_ryx(n, y * 100 + 50, x * 100 + 50);
    }
    /// <summary>
    /// Start of slot n: the To end when b is nonzero, else the From end; null for an invalid slot.
    /// </summary>
    public static int[] getStartZYX(int n, byte b)
    {
        int[] arr = null;
        if (Rail.isValid(n) == 0)
        {
            return null;
        }

        arr = new int[3];
        if (b != 0)
        {
            arr[0] = Rail.m_iTZ[n];
            arr[1] = Rail.m_iTY[n];
            arr[2] = Rail.m_iTX[n];
        }
        else
        {
            arr[0] = Rail.m_iFZ[n];
            arr[1] = Rail.m_iFY[n];
            arr[2] = Rail.m_iFX[n];
        }

        return arr;
    }
    public static int[] getStartZYX(int nb)
    {
        byte k;
        if ((nb & 0x004000) != 0)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return Rail.getStartZYX(nb & 0x000FFF, k);
    }
    /// <summary>
    /// End of a reference, found as the start of the flipped reference.
    /// </summary>
    public static int[] getEndRZYX(int nb)
    {
        return Rail.getStartRZYX(nb ^ 0x004000);
    }
    public static int[] getStartRZYX(int n, byte b)
    {
        int[] arr = null;
        if (Rail.isValid(n) == 0)
        {
            return null;
        }

        arr = new int[3];
        if (b != 0)
        {
            arr[0] = Rail.m_iTZ[n];
            arr[1] = Rail.m_iTY[n];
            arr[2] = Rail.m_iTX[n];
        }
        else
        {
            arr[0] = Rail.m_iFZ[n];
            arr[1] = Rail.m_iFY[n];
            arr[2] = Rail.m_iFX[n];
        }

        return arr;
    }
    public static int[] getStartRZYX(int nb)
    {
        byte k;
        if ((nb & 0x004000) != 0)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return Rail.getStartRZYX(nb & 0x000FFF, k);
    }
    public static int[] getStartRYX(int n, byte b)
    {
        int[] arr = null;
        if (Rail.isValid(n) == 0)
        {
            return null;
        }

        arr = new int[2];
        if (b != 0)
        {
            arr[0] = Rail.m_iTY[n];
            arr[1] = Rail.m_iTX[n];
        }
        else
        {
            arr[0] = Rail.m_iFY[n];
            arr[1] = Rail.m_iFX[n];
        }

        return arr;
    }
    public static int[] getStartRYX(int nb)
    {
        byte k;
        if ((nb & 0x004000) != 0)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return Rail.getStartRYX(nb & 0x000FFF, k);
    }
    /// <summary>
    /// Start z of a reference; a plain reference has no high bits set, so it indexes the array
    /// directly.
    /// </summary>
    public static int getSZ(int nb)
    {
        if ((nb & 0x004000) != 0)
        {
            return Rail.m_iTZ[nb & 0x000FFF];
        }
        else
        {
            return Rail.m_iFZ[nb];
        }
    }
    public static int getEZ(int nb)
    {
        if ((nb & 0x004000) != 0)
        {
            return Rail.m_iFZ[nb & 0x000FFF];
        }
        else
        {
            return Rail.m_iTZ[nb];
        }
    }
    public static int getSY(int nb)
    {
        if ((nb & 0x004000) != 0)
        {
            return Rail.m_iTY[nb & 0x000FFF];
        }
        else
        {
            return Rail.m_iFY[nb];
        }
    }
    public static int getSX(int nb)
    {
        if ((nb & 0x004000) != 0)
        {
            return Rail.m_iTX[nb & 0x000FFF];
        }
        else
        {
            return Rail.m_iFX[nb];
        }
    }
    public static int getSignal(int n, byte b)
    {
        if (b != 0)
        {
            return Rail.m_iSE[n];
        }

        return Rail.m_iSS[n];
    }
    /// <summary>
    /// The 0x004000 bit picks the To-end signal, and masking with 0x003FFF leaves only the slot.
    /// </summary>
    public static int getSignal(int nb)
    {
        byte k;
        if ((nb & 0x004000) != 0)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return Rail.getSignal(nb & 0x003FFF, k);
    }
    /// <summary>
    /// Direction of slot n pointing away from the given point: reversed when it is the To end,
    /// From-to-To otherwise, points that are not ends included.
    /// </summary>
    public static int[] getVectorZYX(int n, int z, int y, int x)
    {
        byte flag;
        if ((Rail.m_iTZ[n] == z) && (Rail.m_iTY[n] == y) && (Rail.m_iTX[n] == x))
        {
            flag = (byte)1;
        }
        else
        {
            flag = (byte)0;
        }

        return Rail.getVectorZYX(n, flag);
    }
    public static int[] getVectorZYX(int n, int[] zyx)
    {
        byte flag;
        if ((Rail.m_iTZ[n] == zyx[0]) && (Rail.m_iTY[n] == zyx[1]) && (Rail.m_iTX[n] == zyx[2]))
        {
            flag = (byte)1;
        }
        else
        {
            flag = (byte)0;
        }

        return Rail.getVectorZYX(n, flag);
    }
    /// <summary>
    /// Full From-to-To vector, negated when b is nonzero; null for an invalid slot.
    /// </summary>
    public static int[] getVectorZYX(int n, byte b)
    {
        int[] arr = null;
        if (Rail.isValid(n) == 0)
        {
            return null;
        }

        arr = new int[3];
        arr[0] = Rail.getVectorZ(n);
        arr[1] = Rail.getVectorY(n);
        arr[2] = Rail.getVectorX(n);
        if (b != 0)
        {
            arr[0] = -arr[0];
            arr[1] = -arr[1];
            arr[2] = -arr[2];
        }

        return arr;
    }
    public static int[] getVectorZYX(int rn)
    {
        byte k;
        if ((rn & 0x004000) != 0)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return Rail.getVectorZYX(rn & 0x000FFF, k);
    }
    public static int[] getVectorYX(int n, int[] yx)
    {
        byte flag;
        if ((Rail.m_iTY[n] == yx[0]) && (Rail.m_iTX[n] == yx[1]))
        {
            flag = (byte)1;
        }
        else
        {
            flag = (byte)0;
        }

        return Rail.getVectorYX(n, flag);
    }
    public static int[] getVectorYX(int n, int y, int x)
    {
        byte flag;
        if ((Rail.m_iTY[n] == y) && (Rail.m_iTX[n] == x))
        {
            flag = (byte)1;
        }
        else
        {
            flag = (byte)0;
        }

        return Rail.getVectorYX(n, flag);
    }
    public static int[] getVectorYX(int nb)
    {
        byte k;
        if ((nb & 0x004000) != 0)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return Rail.getVectorYX(nb & 0x000FFF, k);
    }
    public static int[] getVectorYX(int n, byte b)
    {
        int[] arr = null;
        if (Rail.isValid(n) == 0)
        {
            return null;
        }

        arr = new int[2];
        arr[0] = Rail.getVectorY(n);
        arr[1] = Rail.getVectorX(n);
        if (b != 0)
        {
            arr[0] = -arr[0];
            arr[1] = -arr[1];
        }

        return arr;
    }
    /// <summary>
    /// z change of a reference, To minus From, negated with 0x004000; e.g. From z 0 and To z 30
    /// give 30 plain and -30 flipped.
    /// </summary>
    public static int getVectorZ(int nb)
    {
        int rn = nb & 0x000FFF;
        int ret = Rail.m_iTZ[rn] - Rail.m_iFZ[rn];
        if ((nb & 0x004000) == 0)
        {
            return ret;
        }

        return -ret;
    }
    public static int getVectorY(int nb)
    {
        int rn = nb & 0x000FFF;
        int ret = Rail.m_iTY[rn] - Rail.m_iFY[rn];
        if ((nb & 0x004000) == 0)
        {
            return ret;
        }

        return -ret;
    }
    public static int getVectorX(int nb)
    {
        int rn = nb & 0x000FFF;
        int ret = Rail.m_iTX[rn] - Rail.m_iFX[rn];
        if ((nb & 0x004000) == 0)
        {
            return ret;
        }

        return -ret;
    }
    /// <summary>
    /// Height of slot n above horizontal point (y,x), rounded to nearest: half the horizontal
    /// length times the sign of the rise is added before the integer divide. E.g. From z 0, To z
    /// 10, horizontal length 300: at 100 along, (1000+150)/300 = 3; at 140, (1400+150)/300 = 5.
    /// </summary>
    public static int getZ(int n, int y, int x)
    {
        int v = 0;
        int len_h = Rail.length_h_cm(n);
        v = Rail.m_iTZ[n] - Rail.m_iFZ[n];
        return Rail.m_iFZ[n] + (v * Rail.getPos_h_cm(n, y, x) + len_h / 2 * TUJLib.getSign(v)) / len_h;
    }
    /// <summary>
    /// Height at the middle of cell (my,mx) along slot n, truncated instead of rounded as in getZ.
    /// </summary>
    public static int getZ_MYX(int n, int my, int mx)
    {
        return Rail.m_iFZ[n] + (Rail.m_iTZ[n] - Rail.m_iFZ[n]) * Rail.getPosMC_cm(n, my, mx) / Rail.length_cm(n);
    }
    /// <summary>
    /// Classifies a point: -2 when no segment passes through it, 0 when exactly one segment end is
    /// there, 2 when exactly three are. Two ends, or four or more, fall through: 1 when exactly one
    /// FoBuild match links an entry at (y,x) to a segment through the point, else -1.
    /// </summary>
    public static int investigateAntenna(int z, int y, int x)
    {
        int i;
        int[] a2_arr;
        int[] a1_arr;
        int[] nb_arr = null;
        nb_arr = Rail.getAll_RZYX(z, y, x);
        if (nb_arr == null)
        {
            return -2;
        }

        a1_arr = Rail.getAll_StartEnd(z, y, x);
        if (a1_arr != null)
        {
            if (a1_arr.Length == 1)
            {
                return 0;
            }

            if (a1_arr.Length == 3)
            {
                return 2;
            }
        }

        a2_arr = FoBuild.getAll_RYX(y, x);
        if (a2_arr == null)
        {
            return -1;
        }

        if (a2_arr.Length == 0)
        {
            return -1;
        }

        // Counts pairs of a FoBuild entry and a segment through the point where the entry is bound
        // to that segment.
        int a2_num_1 = 0;
        int i_nb = 0;
        while (i_nb < nb_arr.Length)
        {
            i = 0;
            while (i < a2_arr.Length)
            {
                if (FoBuild.m_ri[a2_arr[i]] == nb_arr[i_nb])
                {
                    a2_num_1 = a2_num_1 + 1;
                }

                i = i + 1;
            }

            i_nb = i_nb + 1;
        }

        if (a2_num_1 == 1)
        {
            return 1;
        }

        return -1;
    }
    /// <summary>
    /// 0 only when both ends have z 0; a segment rising from the ground counts as elevated.
    /// </summary>
    public static byte isElevated(int n)
    {
        if (Rail.m_iFZ[n] == 0)
        {
            if (Rail.m_iTZ[n] == 0)
            {
                return (byte)0;
            }
        }

        return (byte)1;
    }
    public static byte isParallel(int n, int w, int v)
    {
        int[] a = new int[2];
        a[0] = w;
        a[1] = v;
        return TUJLib.isParallel(Rail.getVectorYX(n), a);
    }
    /// <summary>
    /// Horizontal test first; then z must equal getZ's rounded height there. z of int.MaxValue
    /// matches any point whose height is not 0.
    /// </summary>
    public static byte isPointOnLine(int n, int z, int y, int x)
    {
        if (TUJLib.isPointOnLine_yx(y, x, Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n]) == 0)
        {
            return (byte)0;
        }

        int v = Rail.getZ(n, y, x);
        if (z == int.MaxValue)
        {
            byte k;
            if (v == 0)
            {
                k = (byte)0;
            }
            else
            {
                k = (byte)1;
            }

            return k;
        }

        if (z != v)
        {
            return (byte)0;
        }
        else
        {
            return (byte)1;
        }
    }
    /// <summary>
    /// Bounding-box overlap with the rectangle (fy,fx)-(ty,tx), edges included; a diagonal segment
    /// can give 1 when its box overlaps though the segment itself misses.
    /// </summary>
    public static byte isRegionM(int i, int fy, int fx, int ty, int tx)
    {
        int minY;
        int minX;
        int maxY;
        int maxX;
        if (Rail.m_iFY[i] < Rail.m_iTY[i])
        {
            minY = Rail.m_iFY[i];
        }
        else
        {
            minY = Rail.m_iTY[i];
        }

        if (Rail.m_iFX[i] < Rail.m_iTX[i])
        {
            minX = Rail.m_iFX[i];
        }
        else
        {
            minX = Rail.m_iTX[i];
        }

        if (Rail.m_iFY[i] > Rail.m_iTY[i])
        {
            maxY = Rail.m_iFY[i];
        }
        else
        {
            maxY = Rail.m_iTY[i];
        }

        if (Rail.m_iFX[i] > Rail.m_iTX[i])
        {
            maxX = Rail.m_iFX[i];
        }
        else
        {
            maxX = Rail.m_iTX[i];
        }

        if (maxY < fy)
        {
            return (byte)0;
        }

        if (maxX < fx)
        {
            return (byte)0;
        }

        if (minY > ty)
        {
            return (byte)0;
        }

        if (minX > tx)
        {
            return (byte)0;
        }

        return (byte)1;
    }
    public static byte isEnd(int n, int z, int y, int x)
    {
        byte k;
        if ((Rail.m_iTZ[n] == z) && (Rail.m_iTY[n] == y) && (Rail.m_iTX[n] == x))
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return k;
    }
    public static byte isEnd(int n, int y, int x)
    {
        byte k;
        if ((Rail.m_iTY[n] == y) && (Rail.m_iTX[n] == x))
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return k;
    }
    public static byte isStart(int n, int z, int y, int x)
    {
        byte k;
        if ((Rail.m_iFZ[n] == z) && (Rail.m_iFY[n] == y) && (Rail.m_iFX[n] == x))
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return k;
    }
    public static byte isStart(int n, int y, int x)
    {
        byte k;
        if ((Rail.m_iFY[n] == y) && (Rail.m_iFX[n] == x))
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return k;
    }
    public static byte isStart(int n, int[] yx)
    {
        return Rail.isStart(n, yx[0], yx[1]);
    }
    /// <summary>
    /// 1 when the end of the reference meets no other segment end; a junction gives searchNext -1
    /// and so counts as 0.
    /// </summary>
    public static byte isStop(int nb)
    {
        byte k;
        if (Rail.searchNext(nb) == -2)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return k;
    }
    /// <summary>
    /// Cached 3D length in cm of a reference's slot. A missing or too short cache is replaced by a
    /// zeroed array of size(), which drops every cached value. 0 marks an entry not yet computed,
    /// so a length that computes to 0 is recomputed on each call.
    /// </summary>
    public static int length_cm(int nb)
    {
        int rn = nb & 0x000FFF;
        if (Rail.m_iLenC == null)
        {
            Rail.m_iLenC = new int[Rail.size()];
        }
        else
        {
            if (Rail.m_iLenC.Length <= rn)
            {
                Rail.m_iLenC = new int[Rail.size()];
            }
        }

        if (Rail.m_iLenC[rn] == 0)
        {
            Rail.m_iLenC[rn] = TUJLib.getLength((int)Rail.m_iFZ[rn], Rail.m_iFY[rn], Rail.m_iFX[rn], (int)Rail.m_iTZ[rn], Rail.m_iTY[rn], Rail.m_iTX[rn]);
        }

        return Rail.m_iLenC[rn];
    }
    /// <summary>
    /// Not cached, and takes a plain slot only.
    /// </summary>
    public static int length_h_cm(int n)
    {
        return TUJLib.getLength(Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n]);
    }
    public static long length_um(int n)
    {
        // 20L makes the product long: 10 cm gives 2,304,000,000, too large for int.
        return Rail.length_cm(n) * 20L * 10L * 1000L * 1152L;
    }
    /// <summary>
    /// Splits slot n where it crosses the segment (fy,fx)-(ty,tx), with the crossing truncated to
    /// integers; -1 when they do not cross or cross at an end of n.
    /// </summary>
    public static int divisionSegment(int n, int fy, int fx, int ty, int tx)
    {
        long[] t = null;
        int my;
        int mx;
        t = TUJLib.getCrossOfSegment(Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n], fy, fx, ty, tx);
        if (t == null)
        {
            return -1;
        }

        my = (int)(t[1] / t[0]);
        mx = (int)(t[2] / t[0]);
        return Rail.division(n, Rail.getZ(n, my, mx), my, mx);
    }
    /// <summary>
    /// Moves every slot of f's group into t's group and returns f's old group number.
    /// </summary>
    public static int mergeHeisoku(int f, int t)
    {
        int result = Rail.m_iHS[f & 0x003FFF];
        Rail.changeHeisoku(result, Rail.m_iHS[t & 0x003FFF]);
        return result;
    }
    /// <summary>
    /// Clears cell (my,mx) of segments whose isElevated equals be: each is split at the four cell
    /// edges, then the pieces inside are erased. Returns the splits as pairs of old slot and new
    /// slot, two entries per split, from a buffer of 256.
    /// </summary>
    public static int[] remove(int my, int mx, byte be)
    {
        int j;
        int y1;
        int y2;
        int x1;
        int x2;
        int[] break_arr = null;
        break_arr = new int[256];
        int breaki = 0;
        x1 = mx * 100;
        y1 = my * 100;
        y2 = (my + 1) * 100;
        x2 = (mx + 1) * 100;
        // size() is read again each pass, so pieces placed in slots above wi are visited and split
        // too; a piece reusing a lower free slot is not visited again.
        int wi = 0;
        while (wi < Rail.size())
        {
            if (Rail.isValid(wi) == 0)
            {
                wi = wi + 1;
                continue;
            }

            if (Rail.isElevated(wi) != be)
            {
                wi = wi + 1;
                continue;
            }

            // Top, left, right and bottom edges in turn; after a split wi ends at the crossing, so
            // later edges are tested against the shortened segment.
            j = Rail.divisionSegment(wi, y1, x1, y1, x2);
            if (j != -1)
            {
                break_arr[breaki] = wi;
                breaki = breaki + 1;
                break_arr[breaki] = j;
                breaki = breaki + 1;
            }

            j = Rail.divisionSegment(wi, y1, x1, y2, x1);
            if (j != -1)
            {
                break_arr[breaki] = wi;
                breaki = breaki + 1;
                break_arr[breaki] = j;
                breaki = breaki + 1;
            }

            j = Rail.divisionSegment(wi, y1, x2, y2, x2);
            if (j != -1)
            {
                break_arr[breaki] = wi;
                breaki = breaki + 1;
                break_arr[breaki] = j;
                breaki = breaki + 1;
            }

            j = Rail.divisionSegment(wi, y2, x1, y2, x2);
            if (j != -1)
            {
                break_arr[breaki] = wi;
                breaki = breaki + 1;
                break_arr[breaki] = j;
                breaki = breaki + 1;
            }

            wi = wi + 1;
        }

        // searchMP looks 2 units inside the cell, so pieces lying outside and only touching an
        // edge are not found, while pieces running into the cell cross that inner rectangle and
        // are erased.
        Rail.erase(Rail.searchMP(my, mx, be));
        return TUJLib.arrayresize(break_arr, breaki);
    }
    public static void removeSignal(int z, int y, int x)
    {
        int i;
        // Each segment end at the point loses its signal there.
        int[] cto = Rail.getAll_StartEnd(z, y, x);
        i = 0;
        while (i < cto.Length)
        {
            Rail.removeSignal(cto[i]);
            i = i + 1;
        }
    }
    /// <summary>
    /// Removes the signal at the end picked by the 0x004000 bit and records -1 there.
    /// </summary>
    public static void removeSignal(int nb)
    {
        Signal.remove(Rail.getSignal(nb));
        Rail.setSignal(nb, -1);
    }
    /// <summary>
    /// 1 only when some segment passes the point and none has a direction within 30 of d by
    /// TUJLib.diffAngle90.
    /// </summary>
    public static byte isSetCross(int z, int y, int x, int d)
    {
        int i;
        int[] r_arr = Rail.getAll_RZYX(z, y, x);
        if (r_arr == null)
        {
            return (byte)0;
        }

        i = 0;
        while (i < r_arr.Length)
        {
            if (TUJLib.diffAngle90(Rail.getAngleYX360(r_arr[i]), d) <= 30)
            {
                return (byte)0;
            }

            i = i + 1;
        }

        return (byte)1;
    }
    /// <summary>
    /// Out of range, or both ends at the same y and x, the state erase leaves, means invalid; z
    /// plays no part.
    /// </summary>
    public static byte isValid(int i)
    {
        byte k;
        if ((Rail.size() <= i) || (i < 0))
        {
            k = (byte)0;
        }
        else
        {
            if ((Rail.m_iFY[i] == Rail.m_iTY[i]) && (Rail.m_iFX[i] == Rail.m_iTX[i]))
            {
                k = (byte)0;
            }
            else
            {
                k = (byte)1;
            }
        }

        return k;
    }
    /// <summary>
    /// Returns the form's end positions before the removal, followed, when Station.removeFoBuild
    /// gives a value below 0x004000, by the end positions renewFormRIRP computes afterwards.
    /// </summary>
    public static int[] removeFoBuild(int z, int y, int x)
    {
        int fo;
        int[] Pz_arr = Rail.getFormRZYX(z, y, x);
        fo = Station.removeFoBuild(z, y, x);
        if (fo >= 0x004000)
        {
            return Pz_arr;
        }

        Rail.renewFormRIRP(fo);
        return TUJLib.arrayadd(Pz_arr, Rail.getFormRZYX(fo));
    }
    /// <summary>
    /// Sets rail and position for both ends of form fo from its FoBuild entries. A one-entry form
    /// gets the entry and exit positions of that entry's cell. Otherwise the entries with exactly
    /// one neighbour are the chain ends; at each, the cell crossing not shared with the neighbour's
    /// cell is taken as the outer point, and its fine-scale position on the end entry's rail is
    /// stored.
    /// </summary>
    public static void renewFormRIRP(int fo)
    {
        int i;
        int j;
        int[] r_arr = null;
        int[] cto = null;
        int[] end_arr = null;
        int[] next_arr = null;
        int[] nb_arr = null;
        int[] rt = null;
        int my;
        int mx;
        int[] cfm = null;
        long[] c = null;
        r_arr = FoBuild.getAll_Form(fo);
        if (r_arr.Length == 1)
        {
            i = r_arr[0];
            int nb = FoBuild.m_ri[i];
            c = Rail.getPosM_um(nb, FoBuild.m_my[i], FoBuild.m_mx[i]);
            j = 0;
            while (j < 2)
            {
                Form.setRI(fo, j, nb);
                Form.setRP(fo, j, c[j]);
                j = j + 1;
            }

            return;
        }

        end_arr = new int[2];
        next_arr = new int[2];
        int detected_num = 0;
        // end_arr and next_arr have room for two chain ends.
        int i2 = r_arr.Length - 1;
        while (i2 >= 0)
        {
            rt = FoBuild.getNeighbor(r_arr[i2]);
            if (rt.Length == 1)
            {
                next_arr[detected_num] = rt[0];
                end_arr[detected_num] = r_arr[i2];
                detected_num = detected_num + 1;
            }

            i2 = i2 - 1;
        }

        nb_arr = new int[4];
        i = 0;
        while (i < 2)
        {
            j = end_arr[i];
            int nb = FoBuild.m_ri[j];
            cto = Rail.getPosR_M(nb, FoBuild.m_my[j], FoBuild.m_mx[j]);
            my = cto[1];
            mx = cto[2];
            j = next_arr[i];
            cfm = Rail.getPosR_M(FoBuild.m_ri[j], FoBuild.m_my[j], FoBuild.m_mx[j]);
            // A first crossing that is also a crossing of the neighbour's cell lies on the shared
            // side, so the second crossing is used instead.
            if (my == cfm[1])
            {
                if (mx == cfm[2])
                {
                    my = cto[4];
                    mx = cto[5];
                }
            }

            if (my == cfm[4])
            {
                if (mx == cfm[5])
                {
                    my = cto[4];
                    mx = cto[5];
                }
            }

            nb_arr[i * 2] = my;
            nb_arr[i * 2 + 1] = mx;
            i = i + 1;
        }

        i = 0;
        while (i < 2)
        {
            int nbr = FoBuild.m_ri[end_arr[i]];
            Form.setRI(fo, i, nbr);
            Form.setRP(fo, i, Rail.getPos_um_ryx(nbr, nb_arr[i * 2], nb_arr[i * 2 + 1]));
            i = i + 1;
        }
    }
    public static void renewSignal(int nb)
    {
        int here1;
        here1 = Rail.getSignal(nb);
    }
    /// <summary>
    /// Sizes of 4096 or more are refused with 0 and nothing changed, which keeps every slot within
    /// the 12-bit mask 0x000FFF; otherwise each per-slot array is resized to i.
    /// </summary>
    public static byte resize(int i)
    {
        if (i >= 0x001000)
        {
            return (byte)0;
        }

        Rail.m_iFZ = TUJLib.arrayresize(Rail.m_iFZ, i);
        Rail.m_iFY = TUJLib.arrayresize(Rail.m_iFY, i);
        Rail.m_iFX = TUJLib.arrayresize(Rail.m_iFX, i);
        Rail.m_iTZ = TUJLib.arrayresize(Rail.m_iTZ, i);
        Rail.m_iTY = TUJLib.arrayresize(Rail.m_iTY, i);
        Rail.m_iTX = TUJLib.arrayresize(Rail.m_iTX, i);
        Rail.m_iHS = TUJLib.arrayresize(Rail.m_iHS, i);
        Rail.m_iSS = TUJLib.arrayresize(Rail.m_iSS, i);
        Rail.m_iSE = TUJLib.arrayresize(Rail.m_iSE, i);
        Rail.m_iLenC = TUJLib.arrayresize(Rail.m_iLenC, i);
        return (byte)1;
    }
    public static void resizeAuto(int i)
    {
        // Only grows, never shrinks.
        if (Rail.m_iFY.Length < i)
        {
            Rail.resize(i);
        }
    }
    public static int searchArrowM(int rz, int my, int mx, int w, int v)
    {
        // rz takes no part; every segment in the cell is considered.
        int[] arr = Rail.searchMP(my, mx);
        if (arr == null)
        {
            return -1;
        }

        return Rail.searchArrow_main(arr, w, v);
    }
    public static int searchArrow(int z, int y, int x, int w, int v)
    {
        int[] arr = Rail.getAll_RZYX(z, y, x);
        if (arr == null)
        {
            return -1;
        }

        return Rail.searchArrow_main(arr, w, v);
    }
    /// <summary>
    /// Matches a direction by exact angle: a segment whose From-to-To angle equals that of (w,v)
    /// comes back with 0x004000 set, one pointing the opposite way comes back plain; e.g. an angle
    /// of 90 also accepts 270. -1 when none.
    /// </summary>
    public static int searchArrow_main(int[] r, int w, int v)
    {
        int i;
        int angle_s = TUJLib.getAngleYX360(w, v);
        int angle_e = (angle_s + 180) % 360;
        i = 0;
        while (i < r.Length)
        {
            if (Rail.getAngleYX360(r[i]) == angle_s)
            {
                return r[i] + 0x004000;
            }

            if (Rail.getAngleYX360(r[i]) == angle_e)
            {
                return r[i];
            }

            i = i + 1;
        }

        return -1;
    }
    /// <summary>
    /// Slots sharing a y,x end point with ri over all four end pairings, ignoring z and validity; a
    /// slot meeting ri at both ends is listed twice. Room for 16 hits.
    /// </summary>
    public static int[] searchConnect(int ri)
    {
        int wi;
        int[] conn = new int[16];
        int conn_i = 0;
        wi = 0;
        while (wi < Rail.size())
        {
            if (wi == ri)
            {
                wi = wi + 1;
                continue;
            }

            if ((Rail.m_iFY[wi] == Rail.m_iFY[ri]) && (Rail.m_iFX[wi] == Rail.m_iFX[ri]))
            {
                conn[conn_i] = wi;
                conn_i = conn_i + 1;
            }

            if ((Rail.m_iFY[wi] == Rail.m_iTY[ri]) && (Rail.m_iFX[wi] == Rail.m_iTX[ri]))
            {
                conn[conn_i] = wi;
                conn_i = conn_i + 1;
            }

            if ((Rail.m_iTY[wi] == Rail.m_iFY[ri]) && (Rail.m_iTX[wi] == Rail.m_iFX[ri]))
            {
                conn[conn_i] = wi;
                conn_i = conn_i + 1;
            }

            if ((Rail.m_iTY[wi] == Rail.m_iTY[ri]) && (Rail.m_iTX[wi] == Rail.m_iTX[ri]))
            {
                conn[conn_i] = wi;
                conn_i = conn_i + 1;
            }

            wi = wi + 1;
        }

        return TUJLib.arrayresize(conn, conn_i);
    }
    public static int[] searchConnectAndOwnM(int my, int mx)
    {
        int[] result = new int[1];
        result[0] = Rail.searchIndexM(my, mx);
        return TUJLib.arrayadd(result, Rail.searchConnect(result[0]));
    }
    /// <summary>
    /// Finds the form other than fo nearest behind position rp on reference nbr. For each form with
    /// an end on this rail, its far end is taken in nbr's direction, the larger of the two when
    /// both ends are on it, and dif = rp minus that end. Forms whose end lies more than
    /// 11,520,000,000 ahead, 50 times the per-cm factor of length_um, are skipped; the smallest dif
    /// wins, later forms on ties. Returns the form or -1, and dif.
    /// </summary>
    public static long[] searchForm(int nbr, long rp, int fo)
    {
        int nb;
        long[] best = new long[2];
        int nbr_short = nbr & 0x000FFF;
        // best[1] starts at the rail length, but the best[0] == -1 test admits the first candidate
        // whatever its dif.
        best[0] = -1L;
        best[1] = Rail.length_um(nbr_short);
        nb = 0;
        while (nb < Form.size())
        {
            if (nb == fo)
            {
                nb = nb + 1;
                continue;
            }

            int nb1 = Form.getRI(nb, 0);
            int nb2 = Form.getRI(nb, 1);
            if ((nb1 != nbr_short) && (nb2 != nbr_short))
            {
                nb = nb + 1;
                continue;
            }

            long rp1 = Rail.getRP(nbr, Form.getRP(nb, 0));
            long rp2 = Rail.getRP(nbr, Form.getRP(nb, 1));
            long rp_far;
            if (nb1 == nb2)
            {
                if (rp1 < rp2)
                {
                    rp_far = rp2;
                }
                else
                {
                    rp_far = rp1;
                }
            }
            else
            {
                if (nb1 == nbr_short)
                {
                    rp_far = rp1;
                }
                else
                {
                    rp_far = rp2;
                }
            }

            long dif = rp - rp_far;
            if (dif >= -11520000000L)
            {
                if ((best[0] == -1L) || (dif <= best[1]))
                {
                    best[0] = (long)nb;
                    best[1] = dif;
                }
            }

            nb = nb + 1;
        }

        return best;
    }
    /// <summary>
    /// Signals of group hi, stopping once two are found; one slot can add two in a single pass, so
    /// the buffer holds three and up to three may come back.
    /// </summary>
    public static int[] getSignalAll(int hi)
    {
        int nb;
        int[] sigal = new int[3];
        int sigal_n = 0;
        nb = 0;
        while ((nb < Rail.size()) && (sigal_n < 2))
        {
            if (Rail.isValid(nb) == 0)
            {
                nb = nb + 1;
                continue;
            }

            if (Rail.m_iHS[nb] != hi)
            {
                nb = nb + 1;
                continue;
            }

            if (Rail.m_iSS[nb] != -1)
            {
                sigal[sigal_n] = Rail.m_iSS[nb];
                sigal_n = sigal_n + 1;
            }

            if (Rail.m_iSE[nb] != -1)
            {
                sigal[sigal_n] = Rail.m_iSE[nb];
                sigal_n = sigal_n + 1;
            }

            nb = nb + 1;
        }

        return TUJLib.arrayresize(sigal, sigal_n);
    }
    public static void setHS(int n, int v)
    {
        Rail.m_iHS[n] = (short)v;
    }
    public static void setSignalSt(int hi, int v)
    {
        int i;
        int[] si_arr = Rail.getSignalAll(hi);
        if (si_arr == null)
        {
            return;
        }

        i = 0;
        while (i < si_arr.Length)
        {
            Signal.setSt(si_arr[i], v);
            i = i + 1;
        }
    }
    /// <summary>
    /// Capacity including free slots, read from m_iFY, which resize keeps the same length as the
    /// other per-slot arrays.
    /// </summary>
    public static int size()
    {
        return Rail.m_iFY.Length;
    }
    /// <summary>
    /// The single slot in the cell, -1 when none, or minus the count minus one when several; e.g.
    /// two segments give -3. An empty array also gives -1.
    /// </summary>
    public static int searchIndexM(int my, int mx)
    {
        int[] result = Rail.searchMP(my, mx);
        if (result == null)
        {
            return -1;
        }

        if (result.Length != 1)
        {
            return -result.Length - 1;
        }

        return result[0];
    }
    /// <summary>
    /// References to valid segments with an end at the point, oriented to end there: a From-end
    /// match gives slot + 0x004000 and a To-end match the plain slot, the reverse of
    /// getAll_StartEnd. z of int.MaxValue matches any end with nonzero z. Room for 16 hits; null
    /// when none.
    /// </summary>
    public static int[] searchRailEnd(int z, int y, int x)
    {
        int i;
        int[] arrayres;
        int num_res;
        num_res = 0;
        arrayres = new int[16];
        i = 0;
        while (i < Rail.size())
        {
            if (Rail.isValid(i) == 0)
            {
                i = i + 1;
                continue;
            }

            if ((Rail.m_iFY[i] == y) && (Rail.m_iFX[i] == x))
            {
                if (((z != int.MaxValue) && (Rail.m_iFZ[i] == z)) || ((z == int.MaxValue) && (Rail.m_iFZ[i] != 0)))
                {
                    arrayres[num_res] = i + 0x004000;
                    num_res = num_res + 1;
                }
            }

            if (Rail.m_iTY[i] == y)
            {
                byte flag_x;
                byte flag_z;
                if (Rail.m_iTX[i] == x)
                {
                    flag_x = (byte)1;
                }
                else
                {
                    flag_x = (byte)0;
                }

                // flag_z is 1 for an exact z match, or for a wildcard z with a nonzero To-end z,
                // the same rule as the From-end test.
                if ((z == int.MaxValue) || (Rail.m_iTZ[i] != z))
                {
                    if ((z != int.MaxValue) || (Rail.m_iTZ[i] == 0))
                    {
                        flag_z = (byte)0;
                    }
                    else
                    {
                        flag_z = (byte)1;
                    }
                }
                else
                {
                    flag_z = (byte)1;
                }

                if ((flag_x != 0) && (flag_z != 0))
                {
                    arrayres[num_res] = i;
                    num_res = num_res + 1;
                }
            }

            i = i + 1;
        }

        if (num_res == 0)
        {
            return null;
        }

        return TUJLib.arrayresize(arrayres, num_res);
    }
    public static int[] searchRailEnd(int[] zyx)
    {
        return Rail.searchRailEnd(zyx[0], zyx[1], zyx[2]);
    }
    /// <summary>
    /// Segments in cell (y,x) that are parallel to (w,v), in slot order; null when none.
    /// </summary>
    public static int[] searchMP(int y, int x, int w, int v)
    {
        int i;
        int j;
        int num_res;
        int[] arrayres = null;
        int[] conn_arr = Rail.searchMP(y, x);
        if (conn_arr == null)
        {
            return null;
        }

        arrayres = new int[Rail.size()];
        num_res = 0;
        i = 0;
        while (i < Rail.size())
        {
            if (Rail.isValid(i) == 0)
            {
                i = i + 1;
                continue;
            }

            if (Rail.isParallel(i, w, v) == 0)
            {
                i = i + 1;
                continue;
            }

            j = 0;
            while (j < conn_arr.Length)
            {
                if (conn_arr[j] == i)
                {
                    arrayres[num_res] = i;
                    num_res = num_res + 1;
                }

                j = j + 1;
            }

            i = i + 1;
        }

        if (num_res == 0)
        {
            return null;
        }

        return TUJLib.arrayresize(arrayres, num_res);
    }
    /// <summary>
    /// Segments in the cell whose isElevated equals be; null when none.
    /// </summary>
    public static int[] searchMP(int my, int mx, byte be)
    {
        int[] Ri_arr = null;
        int num;
        int wi;
        int[] arrayres = null;
        Ri_arr = Rail.searchMP(my, mx);
        if (Ri_arr == null)
        {
            return null;
        }

        arrayres = new int[Ri_arr.Length];
        num = 0;
        wi = 0;
        while (wi < Ri_arr.Length)
        {
            if (Rail.isElevated(Ri_arr[wi]) == be)
            {
                arrayres[num] = Ri_arr[wi];
                num = num + 1;
            }

            wi = wi + 1;
        }

        if (num == 0)
        {
            return null;
        }

        return TUJLib.arrayresize(arrayres, num);
    }
    /// <summary>
    /// Cell (my,mx) spans my*100 to my*100+100; the rectangle searched is inset by 2, e.g. 302..398
    /// by 502..598 for cell (3,5), so segments only touching the border are skipped.
    /// </summary>
    public static int[] searchMP(int my, int mx)
    {
        return Rail.getAll_Region(my * 100 + 2, mx * 100 + 2, my * 100 + (100 - 2), mx * 100 + (100 - 2));
    }
    /// <summary>
    /// Neighbour across the end of reference nb: -2 when only nb ends there, the other segment's
    /// reference when exactly two do, -1 for three or more. The reference returned is oriented to
    /// end at the shared point.
    /// </summary>
    public static int searchNext(int nb)
    {
        int[] nb_arr = Rail.searchRailEnd(Rail.getEndZYX(nb));
        if (nb_arr.Length == 1)
        {
            return -2;
        }

        if (nb_arr.Length == 2)
        {
            if ((nb_arr[0] & 0x000FFF) == (nb & 0x000FFF))
            {
                return nb_arr[1];
            }
            else
            {
                return nb_arr[0];
            }
        }

        return -1;
    }
    /// <summary>
    /// Stores signal v at the To end when b is nonzero, else at the From end, truncated to short; 0
    /// for an invalid slot.
    /// </summary>
    public static byte setSignal(int n, byte b, int v)
    {
        if (Rail.isValid(n) == 0)
        {
            return (byte)0;
        }

        if (b != 0)
        {
            Rail.m_iSE[n] = (short)v;
        }
        else
        {
            Rail.m_iSS[n] = (short)v;
        }

        return (byte)1;
    }
    public static byte setSignal(int nb, int v)
    {
        byte k;
        if ((nb & 0x004000) != 0)
        {
            k = (byte)1;
        }
        else
        {
            k = (byte)0;
        }

        return Rail.setSignal(nb & 0x003FFF, k, v);
    }

    static Rail()
    {
    }
}
