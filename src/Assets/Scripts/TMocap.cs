/*
 * Parses BVH motion-capture text into per-frame joint values and samples them by time. Clips sit
 * in mocapdb at the index handed out by makeMocapID. For a new name, Openmocap calls makeMocapID,
 * which reads only the Frames: count to allocate one ManData per frame. addData then reads the
 * file again to build the joint table in bvhjoint and fill every frame. Joints are matched by BVH
 * name to E_NODE slots, so only recognised names keep data, and getMotiondata blends two
 * neighbouring frames for a time counted from a start frame.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using System.Collections;

/// <summary>
/// Represents one clip: the name used as the lookup key, the frame count and seconds per frame that
/// addData reads from the MOTION header, and the frame array that makeMocapID sizes.
/// </summary>
public class mocapDb
{
	public string mocapname;  // mocap name
	public int m_NumberOfNode;
    public int m_FrameCount;
	public float m_FrameTime;
    public ManData[] m_pData;
}

public class TMocap : MonoBehaviour
{
    /// <summary>
    /// Holds mocapDb entries; a clip's id is its position in this list, and numMocap is kept equal
    /// to the count.
    /// </summary>
    public ArrayList mocapdb;
    int numMocap;
	float timer1;
	/// <summary>
	/// Scratch joint table shared by every addData call. Entries from an earlier file are not
	/// cleared, but only indices below the current joint count are read.
	/// </summary>
	BvhJoint[] bvhjoint;

    void Awake()
    {
        initialize();
    }

    void Start()
    {
    }

    public void initialize()
    {
        mocapdb = new ArrayList();
        numMocap = 0;
		// Makes room for 50 joints, each with six channel slots, one for every channel name the
		// parser recognises.
		bvhjoint = new BvhJoint[50];

		for ( int i=0; i<50; i++ )
		{
			bvhjoint[i].channels = new int[6];
		}
    }

    public void deleteAllMocap()
    {
        for (int i = 0; i < numMocap; ++i)
        {
            mocapdb[i] = null;
        }

		numMocap=0;
		mocapdb.Clear();	// 次の makeMocapID が null の枠を指さないように
    }

    /// <summary>
    /// Returns a status, not the id: -1 if the file is found neither on disk nor in Resources, 0
    /// otherwise; look the id up with getMocapID(motion). Opening an existing name parses the file
    /// again into the same slot, whose frame array keeps its first size.
    /// </summary>
    public int Openmocap(string motion, string filename)
	{
		int id = getMocapID( motion );
		if ( id == -1 )
		{
			id = makeMocapID( motion, filename );
			if ( id == -1 )
				return( -1 );
		}

		int result = addData( id, filename );
		return( result );
	}

    /// <summary>
    /// Searches linearly by name; the first match wins, and -1 means none.
    /// </summary>
    public int getMocapID(string tname)
    {
        for (int i = 0; i < numMocap; ++i)
        {
            if (((mocapDb)mocapdb[i]).mocapname == tname)
                return i;
		}
        return -1;
    }

    public int getFrameCount(int id)
    {
        return ((mocapDb)mocapdb[id]).m_FrameCount;
    }

	/// <summary>
	/// Clamps both ends into the clip and counts frames inclusively. With 100 frames at 0.0333 s,
	/// from -5 becomes 0 and to -1 becomes 99, giving 100 frames and about 3.33 s. A from of 10
	/// with a to of 5 counts as one frame.
	/// </summary>
	public float getTotaltime(int id, int from, int to)
	{
    	int startframe;
    	if ( from < 0 )
        	startframe = 0;
    	else if ( from >= ((mocapDb)mocapdb[id]).m_FrameCount -1 )
        	startframe = ((mocapDb)mocapdb[id]).m_FrameCount -1;
    	else
        	startframe = from;

    	int endframe;
    	if ( to < 0 )
        	endframe = ((mocapDb)mocapdb[id]).m_FrameCount -1;
    	else if ( to >= ((mocapDb)mocapdb[id]).m_FrameCount -1 )
        	endframe = ((mocapDb)mocapdb[id]).m_FrameCount -1;
    	else
        	endframe = to;

    	int framecount_=0;
    	if ( startframe<endframe )
        	framecount_ = endframe - startframe + 1;
    	else
        	framecount_ = 1;

    	float timecount_ = framecount_ * ((mocapDb)mocapdb[id]).m_FrameTime;
    	return( timecount_ );
	}

    public int makeMocapID(string tname, string filename)
    {
        mocapDb currMocap;
		// Looks first for the file on disk under Application.dataPath/Resources, then through
		// Resources.Load. It returns -1 and adds nothing only when both fail.
		string path= Application.dataPath + "/Resources/" + filename;
		string bvhdata;
		string line;
		string[] buf;
		int numframes = 0;
		if ( File.Exists(path) )
		{
        	bvhdata = File.ReadAllText(path);
		}
		else
		{
        	TextAsset asset = Resources.Load (filename) as TextAsset;
        	if ( asset == null )
        	{
            	return( -1 );
        	}
			bvhdata = asset.text;
		}
		buf = bvhdata.Split('\n');
		foreach ( String tmpline in buf)
		{
			line = tmpline;
			// Substring(7) drops the seven characters of the Frames: label, so the label must
			// start the line. Int32.Parse accepts surrounding spaces and the trailing carriage
			// return left by splitting on newlines only. Without such a line, numframes stays 0.
			if ( line.IndexOf("Frames:") != -1 )
			{
				line = line.Substring(7);
				line.Trim();
                numframes = Int32.Parse(line);
				break;
			}
		}

        currMocap = new mocapDb();
        currMocap.mocapname = tname;
		currMocap.m_NumberOfNode =0;
        currMocap.m_FrameCount = 0;
        currMocap.m_FrameTime = 0.0f;
		currMocap.m_pData = new ManData[numframes];
		for ( int i=0; i<numframes; ++i )
		{
			currMocap.m_pData[i].node = new Node[50];
		}
        mocapdb.Add (currMocap);
        // The id equals the new entry's list position because entries are only appended, and the
        // list is only ever cleared as a whole.
        int mdbid = numMocap;
        ++numMocap;
        return mdbid;
    }

    public int addData(int id, string filename)
    {
		string path= Application.dataPath + "/Resources/" + filename;
		string bvhdata;
		string line;
		string[] buf;
		string[] buf2;
        int framenow = 0;
        int val_ = 0;

		const float unitmeter = 39.54f;
		float scl = unitmeter;
        if ( File.Exists(path) )
		{
        	bvhdata = File.ReadAllText(path);
		}
		else
		{
        	TextAsset asset = Resources.Load (filename) as TextAsset;
        	if ( asset == null )
        	{
            	return( -1 );
        	}
			bvhdata = asset.text;
		}

        // Splitting on both line-break characters with empty entries removed keeps CRLF files from
        // producing blank lines.
        buf = bvhdata.Split(new char[]{'\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		int num_lines = buf.Length;
		int jointcount = 0;
		int status = 0;
		int headstatus = 0;
		int j_bak;
		int inode;
		int leftbone = 0;
		// scl is rebuilt from zero instead of keeping unitmeter. It sums the negated Y offsets of
		// LeftHip, LeftKnee, LeftAnkle and the next OFFSET after LeftAnkle. For example, Y offsets
		// of -1, -18, -17 and -3 give 39, and every frame position is divided by that value.
		scl = 0;
        for (int i = 0; i < num_lines; ++i)
        {
            line = buf[i];
			int startpos;
			// IndexOf matches anywhere in the line. The MOTION line also runs the status 2 block
			// during the same pass.
			if ( ( startpos = line.IndexOf("HIERARCHY")) != -1 )
			{
				status = 1;
			}

			if ( ( startpos = line.IndexOf("MOTION")) != -1 )
			{
				status = 2;
			}

			if ( status == 1 )
			{ 
				// The slot index only advances at CHANNELS, so a joint's name, OFFSET and CHANNELS
				// share one entry. An End Site OFFSET has no CHANNELS and writes into the next
				// slot, which the following JOINT then overwrites.
				if ( ( startpos = line.IndexOf("ROOT")) != -1 )
            	{
					line = line.Substring(startpos);
					line.Trim();
                	buf2 = line.Split(new char[]{' ','\t'}, StringSplitOptions.RemoveEmptyEntries);
					bvhjoint[jointcount].name = buf2[1].Trim();
            	}
				else if ( ( startpos = line.IndexOf("JOINT")) != -1 )
            	{
					line = line.Substring(startpos);
					line.Trim();
                	buf2 = line.Split(new char[]{' ','\t'}, StringSplitOptions.RemoveEmptyEntries);
					bvhjoint[jointcount].name = buf2[1].Trim();
            	}
            	else if ( ( startpos = line.IndexOf("OFFSET") ) != -1)
            	{
					line = line.Substring(startpos);
					line.Trim();
                	buf2 = line.Split(new char[]{' ','\t'}, StringSplitOptions.RemoveEmptyEntries);
					bvhjoint[jointcount].offx = float.Parse(buf2[1], CultureInfo.InvariantCulture);
					bvhjoint[jointcount].offy = float.Parse(buf2[2], CultureInfo.InvariantCulture);
					bvhjoint[jointcount].offz = float.Parse(buf2[3], CultureInfo.InvariantCulture);

					if ( bvhjoint[jointcount].name == "LeftHip" )
					{
						scl = scl - bvhjoint[jointcount].offy;
					}
					else if ( bvhjoint[jointcount].name == "LeftKnee" )
					{
						scl = scl - bvhjoint[jointcount].offy;
					}
					else if ( bvhjoint[jointcount].name == "LeftAnkle" )
					{
						leftbone = 1;
						scl = scl - bvhjoint[jointcount].offy;
					}
					else if ( leftbone == 1 )
					{
						leftbone = 0;
						scl = scl - bvhjoint[jointcount].offy;
					}
            	}
            	else if ( ( startpos = line.IndexOf("CHANNELS") ) != -1)
            	{
					line = line.Substring(startpos);
					line.Trim();
                	buf2 = line.Split(new char[]{' ','\t'}, StringSplitOptions.RemoveEmptyEntries);
					bvhjoint[jointcount].numchannels = int.Parse(buf2[1]);
					for ( int j=0; j<bvhjoint[jointcount].numchannels; j++ )
					{
						// Channel codes 0-2 are X, Y and Z position, and 3-5 are X, Y and Z
						// rotation. An unknown name leaves the slot's earlier code in place.
						if ( buf2[2+j] == "Xposition" )
							bvhjoint[jointcount].channels[j] = 0;
						else if ( buf2[2+j] == "Yposition" )
							bvhjoint[jointcount].channels[j] = 1;
						else if ( buf2[2+j] == "Zposition" )
							bvhjoint[jointcount].channels[j] = 2;
						else if ( buf2[2+j] == "Xrotation" )
							bvhjoint[jointcount].channels[j] = 3;
						else if ( buf2[2+j] == "Yrotation" )
							bvhjoint[jointcount].channels[j] = 4;
						else if ( buf2[2+j] == "Zrotation" )
							bvhjoint[jointcount].channels[j] = 5;
					}
					jointcount++;
            	}
            	else
				{
				}
			} // status ==1

			else if ( status == 2 )
			{
				j_bak = jointcount;
				for ( int j=0; j<j_bak; j++ )
				{
					// Names outside this list keep inode -1, so their channels are still counted
					// off each frame line but stored nowhere.
					bvhjoint[j].inode = -1;
					if ( bvhjoint[j].name == "Hips" )
					{
						bvhjoint[j].inode = (int)E_NODE.root;
					}
					else if ( bvhjoint[j].name == "LeftHip" )
					{
						bvhjoint[j].inode = (int)E_NODE.lhip;
					}
					else if ( bvhjoint[j].name == "LeftKnee" )
					{
						bvhjoint[j].inode = (int)E_NODE.lknee;
					}
					else if ( bvhjoint[j].name == "LeftAnkle" )
					{
						bvhjoint[j].inode = (int)E_NODE.lankle;
					}
					else if ( bvhjoint[j].name == "RightHip" )
					{
						bvhjoint[j].inode = (int)E_NODE.rhip;
					}
					else if ( bvhjoint[j].name == "RightKnee" )
					{
						bvhjoint[j].inode = (int)E_NODE.rknee;
					}
					else if ( bvhjoint[j].name == "RightAnkle" )
					{
						bvhjoint[j].inode = (int)E_NODE.rankle;
					}
					else if ( bvhjoint[j].name == "Chest" )
					{
						bvhjoint[j].inode = (int)E_NODE.chest;
					}
					else if ( bvhjoint[j].name == "LeftCollar" )
					{
						bvhjoint[j].inode = (int)E_NODE.lcollar;
					}
					else if ( bvhjoint[j].name == "LeftShoulder" )
					{
						bvhjoint[j].inode = (int)E_NODE.lshoulder;
					}
					else if ( bvhjoint[j].name == "LeftElbow" )
					{
						bvhjoint[j].inode = (int)E_NODE.lelbow;
					}
					else if ( bvhjoint[j].name == "LeftWrist" )
					{
						bvhjoint[j].inode = (int)E_NODE.lwrist;
					}
					else if ( bvhjoint[j].name == "RightCollar" )
					{
						bvhjoint[j].inode = (int)E_NODE.rcollar;
					}
					else if ( bvhjoint[j].name == "RightShoulder" )
					{
						bvhjoint[j].inode = (int)E_NODE.rshoulder;
					}
					else if ( bvhjoint[j].name == "RightElbow" )
					{
						bvhjoint[j].inode = (int)E_NODE.relbow;
					}
					else if ( bvhjoint[j].name == "RightWrist" )
					{
						bvhjoint[j].inode = (int)E_NODE.rwrist;
					}
					else if ( bvhjoint[j].name == "Neck" )
					{
						bvhjoint[j].inode = (int)E_NODE.neck;
					}
					else if ( bvhjoint[j].name == "Head" )
					{
						bvhjoint[j].inode = (int)E_NODE.head;
					}
				}
				// Runs only for the MOTION line itself, so the name mapping happens once per file.
				status = 3;
			} // status ==2

			else if ( status == 3 )
			{
				if ( line.IndexOf("Frames:") != -1 )
				{
					// Substring(7) and Substring(11) drop the Frames: and Frame Time: labels, and
					// the parsers accept the spaces left behind.
					line = line.Substring(7);
					line.Trim();
                	((mocapDb)mocapdb[id]).m_FrameCount = Int32.Parse(line);
				}
				else if ( line.IndexOf("Frame Time:") != -1 )
				{
					line = line.Substring(11);
					line.Trim();
                	((mocapDb)mocapdb[id]).m_FrameTime = float.Parse(line, CultureInfo.InvariantCulture);
					// Every later line is read as one frame of numbers.
					headstatus = 1;
					framenow = 0;
				}
				else if ( headstatus == 1 )
				{
					// Values are consumed in joint order, then channel order. For example, Hips
					// with 6 channels uses values 0-5, and a next joint with 3 channels uses 6-8.
					buf2 = line.Split(new char[]{' ','\t'}, StringSplitOptions.RemoveEmptyEntries);
					val_=0;
					for ( int j=0; j<jointcount; j++ )
					{
						inode = bvhjoint[j].inode;
						for ( int k=0; k<bvhjoint[j].numchannels; k++ )
						{
							if ( inode != -1 )
							{
							// Positions are divided by scl, while rotations are stored as read.
							if ( bvhjoint[j].channels[k] == 0 )
							{
								((mocapDb)mocapdb[id]).m_pData[framenow].node[inode].mx = float.Parse(buf2[val_], CultureInfo.InvariantCulture)/scl;
							}
							else if ( bvhjoint[j].channels[k] == 1 )
							{
								((mocapDb)mocapdb[id]).m_pData[framenow].node[inode].my = float.Parse(buf2[val_], CultureInfo.InvariantCulture)/scl;
							}
							else if ( bvhjoint[j].channels[k] == 2 )
							{
								((mocapDb)mocapdb[id]).m_pData[framenow].node[inode].mz = float.Parse(buf2[val_], CultureInfo.InvariantCulture)/scl;
							}
							else if ( bvhjoint[j].channels[k] == 3 )
							{
								((mocapDb)mocapdb[id]).m_pData[framenow].node[inode].rx = float.Parse(buf2[val_], CultureInfo.InvariantCulture);
							}
							else if ( bvhjoint[j].channels[k] == 4 )
							{
								((mocapDb)mocapdb[id]).m_pData[framenow].node[inode].ry = float.Parse(buf2[val_], CultureInfo.InvariantCulture);
							}
							else if ( bvhjoint[j].channels[k] == 5 )
							{
								((mocapDb)mocapdb[id]).m_pData[framenow].node[inode].rz = float.Parse(buf2[val_], CultureInfo.InvariantCulture);
							}
							}
							// The index advances even for unmapped joints so the next joint reads
							// the right column.
							val_++;
						} // k
					} // j
					framenow++;
					// Stops at the header's frame count; makeMocapID sized m_pData from the
					// Frames: line.
					if ( framenow == ((mocapDb)mocapdb[id]).m_FrameCount )
						break;
				} // headstatus == 1
			} // status == 3
        } // for i
        return 0; 
    }

    /// <summary>
    /// t is in seconds after frame from, and frames up to to-1 are used. It returns 1 with a blend
    /// of two frames, or 0 when t reaches the end and frame to-1 is held. For example, with a frame
    /// time of 0.1, t 0.25, from 10 and to 20: fcnt is 2.5, startframe 12, endframe 13 and alpha
    /// 0.5.
    /// </summary>
    public int getMotiondata(int id, ref ManData mdat, float t, int from, int to,bool ydiff)
    {
    	int startframe;
		float alpha,belta, fcnt;
		mocapDb mocap = ((mocapDb)mocapdb[id]);

		fcnt = t/mocap.m_FrameTime;
		startframe = (int)(fcnt)+from;
        int endframe = to;

		// This is the root position at frame from. Subtracting it makes root X and Z start from
		// zero, and Y too when ydiff is set.
		float basex = mocap.m_pData[from].node[0].mx;
		float basey = mocap.m_pData[from].node[0].my;
		float basez = mocap.m_pData[from].node[0].mz;

    	if ( startframe < endframe -1 )
		{
			endframe = (startframe + 1);
		}
		else
		{
			// In the held end pose, root X and Z are relative to the base, root Y stays absolute,
			// and nodes 1-39 get rotations only.
			startframe = endframe-1;
			mdat.node[0].mx = mocap.m_pData[startframe].node[0].mx - basex;
			mdat.node[0].my = mocap.m_pData[startframe].node[0].my;
			mdat.node[0].mz = mocap.m_pData[startframe].node[0].mz - basez;
			mdat.node[0].rx = mocap.m_pData[startframe].node[0].rx;
			mdat.node[0].ry = mocap.m_pData[startframe].node[0].ry;
			mdat.node[0].rz = mocap.m_pData[startframe].node[0].rz;
        	for(int i=1; i<40; i++)
        	{
            	mdat.node[i].rx = mocap.m_pData[startframe].node[i].rx;
            	mdat.node[i].ry = mocap.m_pData[startframe].node[i].ry;
            	mdat.node[i].rz = mocap.m_pData[startframe].node[i].rz;
        	}
			return( 0 );
    	}

		// The fractional part of the frame position, used as the weight of endframe.
		alpha = fcnt + from - startframe;
		belta = 1.0f-alpha;
		mdat.node[0].mx = belta*mocap.m_pData[startframe].node[0].mx + alpha*mocap.m_pData[endframe].node[0].mx - basex;
		if ( ydiff == false )
			mdat.node[0].my = belta*mocap.m_pData[startframe].node[0].my + alpha*mocap.m_pData[endframe].node[0].my;
		else
			mdat.node[0].my = belta*mocap.m_pData[startframe].node[0].my + alpha*mocap.m_pData[endframe].node[0].my - basey;
		mdat.node[0].mz = belta*mocap.m_pData[startframe].node[0].mz + alpha*mocap.m_pData[endframe].node[0].mz - basez;

        for(int i=0; i<40; i++)
        {
			float sa = mocap.m_pData[startframe].node[i].rx - mocap.m_pData[endframe].node[i].rx;
			float sb = mocap.m_pData[startframe].node[i].ry - mocap.m_pData[endframe].node[i].ry;
			float sc = mocap.m_pData[startframe].node[i].rz - mocap.m_pData[endframe].node[i].rz;
			// If any axis jumps by more than 179 between the two frames, the start frame's
			// rotation is taken unblended. Blending 179 and -179 would give 0 instead of staying
			// near 180.
			if ( Math.Abs(sa)>179 || Math.Abs(sb)>179 || Math.Abs(sc)>179 )
			{
            	mdat.node[i].rx = mocap.m_pData[startframe].node[i].rx;
            	mdat.node[i].ry = mocap.m_pData[startframe].node[i].ry;
            	mdat.node[i].rz = mocap.m_pData[startframe].node[i].rz;
			}
			else
			{
            	mdat.node[i].rx = belta*mocap.m_pData[startframe].node[i].rx + alpha*mocap.m_pData[endframe].node[i].rx;
            	mdat.node[i].ry = belta*mocap.m_pData[startframe].node[i].ry + alpha*mocap.m_pData[endframe].node[i].ry;
            	mdat.node[i].rz = belta*mocap.m_pData[startframe].node[i].rz + alpha*mocap.m_pData[endframe].node[i].rz;
			}
        }
        return( 1 );
    }

	// Update is called once per frame
	void Update ()
	{	
	}
}
