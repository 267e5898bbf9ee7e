/*
 * Parses TVML-style command lines such as character:talk(name=A, text="Hi") into Doit objects
 * checked against the built-in TvmlSpecText table. initialize, run from Awake, allocates the
 * static doittmpl templates and calls ParseSpec, which turns each spec string into an event name,
 * a command name and typed parameter defaults. Parser then takes one line at a time: it skips
 * blanks and comments, validates the event and command names, copies the matching template's
 * defaults into the shared doit instance and overwrites them with the name=value pairs found on
 * the line. Errors are reported through TError.Log and yield null. Block-comment state and the
 * doit result persist between calls, so lines must be fed in script order and each result read
 * before the next call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Xml.XPath;
using System.Windows.Forms;

public class tvmlparser : MonoBehaviour
{
    /// <summary>
    /// 使用するTVMLのコマンドラインの最大数
    /// 簡易スクリプトを使用する場合値を変更のこと
    /// </summary>
    private const int NUMSPECLINE = 200;
    /// <summary>
    /// Capacity of every parameter array; ParseSpec and Parser index these arrays directly, so no
    /// spec line may list more than 50 parameters.
    /// </summary>
    private const int NUMMAXPARAMETER = 50;

    private int inBlockComment;
    /// <summary>
    /// Scratch target for TryParse checks whose value is then parsed again into a local.
    /// </summary>
    private float tmpfval;
    /// <summary>
    /// Each entry reads event:command(param=default,...) with no spaces, and an entry without a
    /// colon gets the event name direct. ParseSpec types each default: a number gives a numeric
    /// parameter with that default, * and &amp; mark system-type number and string parameters, $ a
    /// string with no default, and any other text a string with that literal default, e.g.
    /// posture=standing.
    /// </summary>
    private string[] TvmlSpecText = new string[]
    {
       "character:openmodel(model=$,filename=$,assetname=$)",
       "character:casting(name=$,model=$)",
       "character:setvoice(name=$,voicetype=#,adjlevel=*,adjlpf=*,speed=1.0,pitch=1.0,intonation=1.0,volume=1.0,param0=1.0,param1=1.0,param2=1.0,paramtype=normal,voicequality=1,styleid=0,lpause=500,mpause=300,spause=150,npause=50,dicid=)",
       "character:visible(name=$,switch=on)",

       "character:position(name=$,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0,posture=standing)",
       "character:talk(name=$,text=$,lipsync=1.0,caption=,speed=*,pitch=*,intonation=*,volume=*,param0=*,param1=*,param2=*,paramtype=&,wait=yes,texttype=0,voicequality=0.0,styleid=0,lpause=0.0,mpause=0.0,spause=0.0,npause=0.0,dicid=)",
       "character:talkfile(name=$,filename=$,lipsync=1.0,caption=,wait=yes)",
       "character:gesture(name=$,switch=on,type=stress+arm,speed=1.0,degree=1.0)",
       "character:walk(name=$,x=0.0,y=0.0,z=10.0,step=1,speed=1.0,stride=*,raise=*,updown=0.0,bodyswing=0.0,armswing=0.0,hipswing=0.0,headswing=0.0,waistlevel=*,wait=yes)",
       "character:step(name=$,x=0.0,y=0.0,z=0.0,speed=1.0,raise=*,type=normal,updown=0.0,bodyswing=0.0,armswing=0.0,hipswing=0.0,headswing=0.0,waistlevel=*,wait=yes)",
       "character:stop(name=$,wait=yes)",
       "character:sit(name=$,speed=1.0,hiplevel=*,hipposition=*,wait=yes)",
       "character:stand(name=$,speed=1.0,wait=yes)",
       "character:jump(name=$,x=0.0,y=0.0,z=0.0,d=0.0,height=1.0,speed=1.0,spin=0.0,mode=absolute,wait=yes)",
       "character:turn(name=$,d=0.0,speed=1.0,type=spin,mode=absolute,wait=yes)",
       "character:bow(name=$,speed=1.0,level=30.0,type=normal,wait=yes)",
       "character:tumble(name=$,rx=90.0,ry=0.0,rz=0.0,speed=1.0,wait=yes)",
       "character:byebye(name=$,hand=right,speed=1.0,degree=1.0,wait=yes)",
       "character:look(name=$,target=$,speed=1.0,type=normal,track=on,wait=yes)",
       "character:gaze(name=$,rx=0.0,ry=0.0,rz=0.0,speed=1.0,type=normal,wait=yes)",
       "character:shake(name=$,switch=on,degree=1.0)",

       "character:swing(name=$,switch=on,speed=1.0,degree=1.0,type=normal)",
       "character:pose(name=$,pose=$,speed=1.0,type=servo,wait=yes)",
       "character:definepose(name=$,pose=$,joint=$,rx=0.0,ry=0.0,rz=0.0,mx=0.0,my=0.0,mz=0.0,relative=off)",
       "character:sequencepose(name=$,sequencepose=$,speed=1.0,wait=yes)",
       "character:definesequencepose(name=$,sequencepose=$,pose=$,speed=1.0,type=servo)",
       "character:action(name=$,action=$,layer=1.0,wrapmode=once,speed=1.0,degree=1.0,wait=yes)",
       "character:openmocap(motion=$,filename=$)",
       "character:mocap(name=$,motion=$,preresettime=0.5,resettime=0.5,stopmode=reset,yscale=1.0,xzscale=1.0,speed=1.0,repeat=1.0,from=-1.0,to=-1.0,ydiff=off,jointignored=$,wait=yes)",
       "character:openmouth(name=$,switch=on,degree=1.0,speed=1.0,wait=yes)",

       "character:expression(name=$,type=neutral,degree=1.0,speed=1.0,wait=yes)",
       "character:blink(name=$,switch=on,frequency=3.0)",
       "character:autogesture(name=$,switch=on,type=normal)",
       "character:openparts(part=$,filename=$)",
       "character:changeparts(name=$,joint=$,part=$)",
       "character:resetparts(name=$,joint=All)",
       "character:move(name=$,x=0.0,y=1.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,speed=1.0,vx=0.0,vy=0.0,vz=1.0,v0=1.0,ylevel=0.0,bounce=1.0,gravity=1.0,type=uniform,wait=yes)",
       "character:delete(name=$)",
       "character:wait_talk(name=$)",
       "character:wait_talkfile(name=$)",

       "character:wait_walk(name=$)",
       "character:wait_step(name=$)",
       "character:wait_stop(name=$)",
       "character:wait_stand(name=$)",
       "character:wait_sit(name=$)",
       "character:wait_jump(name=$)",
       "character:wait_turn(name=$)",
       "character:wait_bow(name=$)",
       "character:wait_look(name=$)",
       "character:wait_gaze(name=$)",

       "character:wait_pose(name=$)",
       "character:wait_sequencepose(name=$)",
       "character:wait_action(name=$)",
       "character:wait_byebye(name=$)",
       "character:wait_tumble(name=$)",
       "character:wait_openmouth(name=$)",
       "character:wait_mocap(name=$)",
       "character:wait_expression(name=$)",
       "character:wait_move(name=$)",
       "camera:switch(name=$)",

       "camera:position(name=$,x=0.0,y=1.0,z=3.0,rx=0.0,ry=0.0,rz=0.0,vangle=50.0)",
       "camera:move(name=$,x=0.0,y=1.0,z=3.0,rx=0.0,ry=0.0,rz=0.0,vangle=50.0,speed=1.0,type=servo,style=normal,transition=continuous,wait=yes)",
       "camera:wait_move(name=$)",
       "camera:closeup(name=$,target=$,speed=1.0,dolly=on,track=off,type=servo,transition=continuous,adjx=0.0,adjy=0.0,adjz=0.0,adjrx=0.0,adjry=0.0,adjrz=0.0,adjvangle=0.0,adjpan=0.0,adjtilt=0.0,adjzoom=1.0,wait=yes)",
       "camera:wait_closeup(name=$)",
       "camera:twoshot(name=$,target1=$,target2=$,speed=1.0,dolly=on,track=off,type=servo,transition=continuous,adjx=0.0,adjy=0.0,adjz=0.0,adjrx=0.0,adjry=0.0,adjrz=0.0,adjvangle=0.0,adjpan=0.0,adjtilt=0.0,adjzoom=1.0,wait=yes)",
       "camera:wait_twoshot(name=$)",
       "camera:catch(name=$,target=$,dolly=off,speed=1.0,track=on,adjx=0.0,adjy=0.0,adjz=0.0,adjrx=0.0,adjry=0.0,adjrz=0.0,adjvangle=0.0,wait=yes)",
       "camera:wait_catch(name=$)",

       "camera:revolve(name=$,target=$,x=0.0,y=0.0,z=0.0,ry=360.0,speed=1.0,wait=yes)",
       "camera:wait_revolve(name=$)",
       "camera:editcamera(name=$,mode=perspective,size=100,nearClipPlane=0.3,farClipPlane=1000)",
       "camera:stop(name=$)",
       "camera:autoswitching(switch=on,type=normal)",
       "camera:delete(name=$)",
       "prop:openmodel(name=$,filename=$,assetname=$)",
       "prop:visible(name=$,switch=on)",
       "prop:openimageplate(name=$,filename=$,hsize=1.0,vsize=1.0,aspect=free)",
       "prop:openmovieplate(name=$,moviename=$,hsize=1.0,vsize=1.0)",

       "prop:openwebcamplate(name=$,hsize=1.0,vsize=1.0,devicename=\"\")",
       "prop:openanimationplate(name=$,jsonfile=$,hsize=1.0,vsize=1.0,aspect=free,fps=15)",
       "prop:position(name=$,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0)",
       "prop:move(name=$,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0,tspeed=1.0,rspeed=1.0,sspeed=1.0,wait=yes)",
       "prop:wait_move(name=$)",
       "prop:throw(name=$,vx=0.0,vy=0.0,vz=1.0,v0=1.0,ylevel=0.0,bounce=1.0,gravity=1.0,wait=yes)",
       "prop:wait_throw(name=$)",
       "prop:attach(name=$,target=$,joint=$,switch=on,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0)",
       "prop:action(name=$,action=$,wait=$)",
       "prop:animationplay(name=$,switch=on)",

       "prop:wait_action(name=$,action=$,wait=$)",
       "prop:delete(name=$)",

       "prop:attachurl(name=$,url=$)",
       "set:openmodel(name=$,filename=$,assetname=)",
       "set:position(name=$,x=0.0,y=0.0,z=0.0)",
       "set:action(name=$,action=$,speed=1.0,wait=yes)",
       "set:wait_action(name=$)",
       "set:change(name=$)",
       "light:flat(name=$,r=1.0,g=1.0,b=1.0,vx=0.0,vy=-1.0,vz=0.0,intensity=1.0)",
       "light:point(name=$,r=1.0,g=1.0,b=1.0,x=0.0,y=0.0,z=0.0,constant=1.0,linear=0.0,quadratic=0.0,intensity=1.0,range=10.0)",
       "light:spot(name=$,r=1.0,g=1.0,b=1.0,x=0.0,y=0.0,z=0.0,vx=0.0,vy=-1.0,vz=0.0,cutoff=45.0,constant=1.0,linear=0.0,quadratic=0.0,intensity=1.0,spotangle=10.0)",

       "light:ambient(name=$,r=1.0,g=1.0,b=1.0)",
       "light:switch(name=$,switch=on)",
       "light:delete(name=$)",
       "movie:open(name=$,filename=$)",
       "movie:play(name=$,from=0,to=0,speed=1.0,repeat=1.0,wait=no)",
       "movie:playfile(filename=$,from=0,to=0,speed=1.0,repeat=1,wait=no)",
       "movie:stop(name=$)",
       "movie:pause(name=$)",
       "movie:resume(name=$)",
       "movie:goto(name=$,time=0)",

       "movie:wait_play(name=$,time=-1.0)",
       "movie:wait_playfile(time=-1.0)",
       "webcam:play(name=$)",
       "webcam:pause(name=$)",
       "webcam:resume(name=$)",
       "webcam:stop(name=$)",
       "title:on(bg=white,text=$)",
       "title:off()",
       "super:on(text=$,x=0.0,y=0.0)",
       "super:off()",

       "sound:open(name=$,filename=$)",
       "sound:play(name=$,from=-1.0,to=-1.0,repeat=1.0,wait=no)",
       "sound:stop(name=$)",
       "sound:pause(name=$)",
       "sound:resume(name=$)",
       "sound:goto(name=$,time=0)",
       "sound:fade(name=$,level=off,speed=3.0,wait=no)",

       "sound:level(name=$,level=on)",
       "sound:delete(name=$)",
       "sound:wait_play(name=$)",
       "sound:wait_fade(name=$)",
       "drawing:openbase(name=$,x=0%,y=0%,refmode=$,height=100%,width=100%,layer=0,color=transparent)",
       "drawing:settext(name=$,parent=$,text=$,x=0%,y=0%,refmode=$,height=100%,width=100%,align=center,overtext=clip,language=ja,basecolor=transparent,halftone=100%)",
       "drawing:setimage(name=$,parent=$,filename=$,x=0%,y=0%,refmode=$,height=100%,width=100%,align=center,aspect=fit)",
       "drawing:display(name=$,switch=on)",
       "drawing:position(name=$,x=0%,y=0%,roll=0.0,layer=0)",
       "drawing:move(name=$,x=$,y=$,roll=0.0,height=100%,width=100%,speed=1.0,wait=no)",

       "drawing:fade(name=$,transparent=0%,speed=1.0,wait=yes)",
       "drawing:wait_move(name=$)",
       "drawing:stop(name=$)",
       "drawing:delete(name=$)",
       "cgenv:bgcolor(r=0.0,g=0.0,b=0.0)",
       "cgenv:loadscene(name=$)",
       "wait(time=1.0)",
       "setcaption(switch=on,displaytime=-1,color=#ffffff,font=$,fontsize=12%,x=0%,y=-40%,height=50%,width=95%,border=off,borderwidth=0,bordercolor=#000000)",
       "skipscript(switch=off)",
       "playfromhere()",

       "end()",
       "reset()",
       "captionout()",
       "push()",
       "pop()",
       "developper:runmethod(name=$,method=$)",
    };

    /// <summary>
    /// The one result object every Parser call fills and returns; its contents are overwritten on
    /// the next call, so callers must copy what they need.
    /// </summary>
    public Doit doit = new Doit();

    // パラメータ名ごとに取り得る値を保管するハッシュ
    private Hashtable m_definedWords = new Hashtable();

    /// <summary>
    /// Static, so shared by every tvmlparser instance and rebuilt by each initialize. Slot i
    /// mirrors TvmlSpecText[i], so the spec table must not grow past NUMSPECLINE entries; spare
    /// slots keep empty names.
    /// </summary>
    public static Doit[] doittmpl = new Doit[NUMSPECLINE];

    public tvmlparser()
    {
    }

    private void initWords()
    {
        m_definedWords["wait"] = "yes, no";
        m_definedWords["switch"] = "on, off";
    }
    
    void Awake()
    {
        // Runs in Awake so the templates are built before Start methods run.
        initialize();
    }


    public void initialize()
    {
        initWords();
        // Only the result array is allocated here; Parser fills its slots from the templates.
        doit.parameter = new Parameter[NUMMAXPARAMETER];

        // Every template slot gets fresh arrays with empty names; ParseSpec writes into these
        // arrays, so it must come after this loop.
        for (int i = 0; i < NUMSPECLINE; i++)
        {
            doittmpl[i] = new Doit();

            doittmpl[i].parameter = new Parameter[NUMMAXPARAMETER];
            for (int x = 0; x < doittmpl[i].parameter.Length; x++)
            {
                doittmpl[i].parameter[x].name = string.Empty;
                doittmpl[i].parameter[x].cval = string.Empty;
            }
        }
        ParseSpec();
    }
    
    void Update()
    {
    }


    /// <summary>
    /// コメント行かどうかを判定する。
    /// </summary>
    /// <param name="tvml"></param>
    /// <returns></returns>
    public bool CommentLineChecker(string tvml)
    {
        tvml = tvml.Trim ();
        if (tvml.StartsWith("//"))
        {
            return true;
        }
        if (tvml.StartsWith("/*")) //コメント行がはじまり
        {
            inBlockComment = (tvml.Length >= 4 && tvml.EndsWith("*/")) ? 0 : 1; //同じ行で終わるときはそこまで
            return true;
        }
 
        if (inBlockComment == 1) //コメント行だとスクリプト文ではないので、returnで返却
        {
            if (tvml.EndsWith("*/")) //コメント行が終わり
            {
                inBlockComment = 0;
                return true;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// コマンド名 または　イベント名 に存在しない名前を指定していないか?
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    public bool IsEventOrCommandName(string Name,int For)
    {
        //For 0 イベント名をチェック
        //For 1 コマンド名をチェック
        //イベント名またはコマンド名を探して、チェック
        if (For == 0)
        {
            // Event check is a linear scan of all slots; unused slots have empty names, so an
            // empty Name also returns true.
            for (int i = 0; i < doittmpl.Length; i++)
            {
                if (Name == doittmpl[i].eventname)
                {

                    return true;
                }
            }
        }
        else
        {
            // Command check accepts either a command or an event name, e.g. talk and character
            // both return true; whether the two belong together is settled later in Parser.
            for (int i = 0; i < doittmpl.Length; i++)
            {
                if (Name == doittmpl[i].commandname)
                {
                    return true;
                }
                if (Name == doittmpl[i].eventname)
                {
                    return true;
                }
            }
        }
       
        return false;
    }

    /// <summary>
    /// 実際のTVMLスクリプトの中身でのイベント名とコマンド名のエラーチェック
    /// </summary>
    /// <param name="OneLineTvmlScript">スクリプト行</param>
    /// <param name="EventName">イベント名</param>
    /// <param name="CommandName">コマンド名</param>
    /// <returns></returns>
    public bool EventAndCommandInnerWatcher(string OneLineTvmlScript, string EventName, string CommandName)
    {
        //指定したイベントの存在チェック
        if (!IsEventOrCommandName(EventName,0))
        {
            // Event unknown: if the command is also unknown the command error is reported,
            // otherwise the event error; either way the line is rejected. Example: chara:talk(...)
            // logs an event-name error.
            if(!IsEventOrCommandName(CommandName,1))
            {
                TError.Log(gameObject, string.Format("Parse Error : \r\ntvml:{0}\r\nError : \r\nCommand Name「{1}」 is not correct command name.", OneLineTvmlScript, CommandName));
            }
            else
            {
                //イベント名がおかしい
                TError.Log(gameObject, string.Format("Parse Error : \r\ntvml:{0}\r\nError : \r\nEvent Name「{1}」 is not correct event name.", OneLineTvmlScript, EventName));
            }
            return false;
        }

        if (!IsEventOrCommandName(CommandName,1))
        {

            TError.Log(gameObject, string.Format("Parse Error : \r\ntvml:{0}\r\nError : \r\nCommand Name「{1}」 is not correct command name.", OneLineTvmlScript, CommandName));
            return false;
        }

        return true;
    }

    /// <summary>
    /// パラメータに記述ミスがないか?
    /// </summary>
    /// <param name="OneLineTvmlScript"></param>
    /// <param name="Parameter">パラメータを入れる 例 text=,wait= とか</param>
    /// <returns></returns>
    public bool ParameterWatcher(string OneLineTvmlScript,string Parameter)
    {
        //「=」があるかどうかチェック
        int eqpos = Parameter.IndexOf('=');
        //「,」があるかどうかチェック
        int commapos = Parameter.IndexOf(',');

        //「=」がないときとか、「=」のほうが「,」より後にあったらfalseを返す
        if(commapos==-1)
            commapos = eqpos + 1;

        // Without a comma, commapos is set to eqpos + 1, so only a missing = fails; with one, =
        // must precede the first comma. Example: text=Hi, wait=no) passes, ,x=1 fails. An empty
        // string fails without logging, which is how Parser's loop ends after the last pair.
        if(eqpos > commapos || eqpos==-1)
        {
            if(!string.IsNullOrEmpty(Parameter))
            TError.Log(gameObject, string.Format("Parse Error : \r\ntvml:{0}\r\nError : \r\nParameter Name「{1}」 is not correct parameter name.", OneLineTvmlScript, Parameter));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Takes the text right after a parameter's = and splits it into the value and the remaining
    /// pairs. A quoted value runs to the next quote and may hold commas or parentheses: "Hi, Bob",
    /// wait=no) gives Hi, Bob and wait=no). Unquoted, the value ends at the first comma, or for the
    /// last pair at ): 1.0) gives 1.0 and an empty next.
    /// </summary>
    public void GetPvalAndNext(string parameter,out string pval ,out string next)
    {
        pval = string.Empty;
        next = string.Empty;
        int commapos;
        int endpos;
        if( parameter.StartsWith("\"") )
        {
            string tmp = parameter.Substring (1).Trim();
            // An unclosed quote leaves both outputs empty.
            if((endpos = tmp.IndexOf ('"')) != -1 )
            {
                pval = tmp.Substring(0,endpos).Trim();
                tmp = tmp.Substring(endpos+1).Trim();
                if( (commapos=tmp.IndexOf( ',' ))!=-1 )
                {
                    next = tmp.Substring(commapos + 1).Trim();
                }
                else
                {
                    //最後のタグだったときは空にする
                    next = string.Empty;
                }

            }
        }

        else if( (commapos = parameter.IndexOf(',')) != -1)
        {

            pval = parameter.Substring(0,commapos).Trim();
            next = parameter.Substring (commapos+1).Trim();
        }
        else 
        {
            // No comma and no ) leaves pval empty, which Parser treats as an omitted value.
            if ((endpos = parameter.IndexOf(')')) != -1)
            {
                pval = parameter.Substring(0, endpos).Trim();

            }
            next = string.Empty;
        }

    }

    /// <summary>
    /// 行からタグ構造体（イベント名/コマンド名)へ
    /// それから「，」あるいは「）」で区切りタグのパラメータを抜き出す。
    /// </summary>
    /// <param name="tvml"></param>
    /// <returns></returns>
    public Doit Parser(string tvml)
    {
        int i, j, k;
        int pos;
        string eventname;
        string commandname;

        // Works on a trimmed copy; the original tvml is kept for error messages.
        string onelinetvml = tvml.Trim();

        if (string.IsNullOrEmpty(onelinetvml))
        {
            return null;
        }
        // Also advances the block-comment state, so comment lines must go through here even though
        // they return null.
        if (CommentLineChecker(onelinetvml))
        {
            return null;
        }

         // The first colon separates the event; a line without one, like wait(time=1.0), gets
         // event direct to match the spec table's colon-free entries.
         pos = onelinetvml.IndexOf(':');
        if (pos == -1)
        {
            eventname = "direct";
        }
        else
        {
            eventname = onelinetvml.Substring(0, pos).Trim();
            onelinetvml = onelinetvml.Substring(pos + 1).Trim();
        }
        pos = onelinetvml.IndexOf('(');
        if (pos == -1)
        {
            // A line without ( is dropped with no log entry.
            return null;
        }
        commandname = onelinetvml.Substring(0, pos).Trim();
        // What remains is the parameter list with its closing ), e.g. name=A, text="Hi").
        onelinetvml = onelinetvml.Substring(pos + 1).Trim();

        // Names are checked only when both are non-empty; a line starting with : skips this and
        // fails at the template search instead.
        if (!string.IsNullOrEmpty(eventname) && !string.IsNullOrEmpty(commandname)) //! イベントとコマンドの間違え
        {
            if (!EventAndCommandInnerWatcher(tvml, eventname, commandname))
            {
                return null;
            }
        }

        i = -1;
        // Finds the first template whose event and command both match and copies its defaults into
        // doit: names for every slot, cval for string and fval for number parameters, EPPI_SYSTEM
        // for * and & parameters and EPPI_OMITTED for the rest.
        for (j = 0; j < TvmlSpecText.Length; j++)
        {
            //doittmpl添字と,今あるイベント名、コマンド名と等しいか
            if (eventname != doittmpl[j].eventname || commandname != doittmpl[j].commandname)
            {
                continue;
            }

            //最初にあったイベント名の添え字   
             i = j;
            //Doit構造体へ、添え字のイベント名コマンド名を格納
            doit.eventname = eventname;
            doit.commandname = commandname;
            for (k = 0;k < doittmpl[j].numparameter; k++)
            {
                // wait yesかどうかとか などチェック

                doit.parameter[k].name = doittmpl[j].parameter[k].name;
                if (doittmpl[j].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING)
                {
                    doit.parameter[k].cval = doittmpl[j].parameter[k].cval;
                }
                else if (doittmpl[j].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER)
                {
                    doit.parameter[k].fval = doittmpl[j].parameter[k].fval;
                }

                // doittmpl から　指定したパラメータの中身を取り出す
                if (doittmpl[j].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM)
                {
                    doit.parameter[k].pis = E_PARSER_PARAMETER_IS.EPPI_SYSTEM;
                }
                else if (doittmpl[j].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING_SYSTEM)
                {
                    doit.parameter[k].pis = E_PARSER_PARAMETER_IS.EPPI_SYSTEM;
                }
                else
                {
                    doit.parameter[k].pis = E_PARSER_PARAMETER_IS.EPPI_OMITTED;
                }

                    //wait bool
                    if (doit.parameter[k].name == "wait")
                    {
                        // A template wait default of yes sets doit.wait; templates without a wait
                        // parameter leave doit.wait as an earlier call set it.
                        if (doittmpl[j].parameter[k].cval == "yes")
                        {
                            doit.wait = true;
                        }
                        else
                        {
                            doit.wait = false;
                        }
                    }
            }

            break;
        }

        // Both names can exist yet not as a pair: camera:talk(...) passes the name check, but no
        // template matches, so it is logged here.
        if (i == -1) //イベント名とコマンド名の組がテンプレートにない
        {
            TError.Log(gameObject, string.Format("Parse Error : \r\ntvml:{0}\r\nError : \r\nCommand Name「{1}」 is not a command of Event Name「{2}」.", tvml, commandname, eventname));
            return null;
        }

        if (eventname == "direct" && string.IsNullOrEmpty(onelinetvml))
        {
            return null;
        }
        // Text ending right after ( is rejected; a bare end() still passes because ) remains.
        if (string.IsNullOrEmpty(onelinetvml))
        {
            return null;
        }

        //ここからは見つかったイベントとコマンドでスクリプトを解釈
        for (j = 0; j < doittmpl[i].numparameter; j++)
        {
            if (!ParameterWatcher(tvml, onelinetvml))
            {
                break;
            }

            pos = onelinetvml.IndexOf('=');
            // ParameterWatcher has already ensured an = is present, so pos is not -1 here.
            string key = onelinetvml.Substring(0, pos).Trim();

            onelinetvml = onelinetvml.Substring(pos + 1).Trim();

            string posval;
            string nextpass;
            GetPvalAndNext(onelinetvml, out posval, out nextpass);
            k = 0;
            // Keys are matched by name against the template; a key the command doesn't define is
            // skipped without error.
            for (k = 0; k < doittmpl[i].numparameter; k++)
            {
                // doittmplのパラメータnameとスクリプトkeyの中身が等しいか
                if (doittmpl[i].parameter[k].name != key)
                {
                    continue;
                }
                doit.parameter[k].name = key;

                // A present value marks the slot EPPI_SPECIFIED; an empty one such as caption=,
                // marks it EPPI_DEFAULT and keeps the template default copied above.
                if (posval != string.Empty) //あった
                {
                    doit.parameter[k].pis = E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;

                    if (doittmpl[i].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING ||
                        doittmpl[i].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING_SYSTEM) //文字列型か解析する such as "text=With Bob!!"
                    {
                        // For wait and switch, a listed word is stored and stops the scan; an
                        // unlisted value is still stored unless it parses as a number, in which
                        // case cval keeps the template default. Example: wait=1 leaves wait at
                        // yes.
                        if (m_definedWords.ContainsKey(doit.parameter[k].name))
                        {
                            string opts = (string)m_definedWords[doit.parameter[k].name];
                            foreach( string elm in opts.Split(',') )
                            {
                                opts = elm.Trim();
                                if (posval == opts)
                                {
                                    doit.parameter[k].cval = posval;
                                    break;
                                }
                                float fval;
                                if (!float.TryParse(posval, out fval))
                                {
                                    doit.parameter[k].cval = posval;
                                }
                            }
                            

                        }
                        else
                        {
                            doit.parameter[k].cval = posval;
                        }
                    }
                    // Unit suffixes are checked in this order: s for seconds, dB, %, f for frames;
                    // the text before the first suffix found is parsed, and the slot's type
                    // records the unit. Example: 2.5s gives fval 2.5 and EPPT_NUMBER_SECOND, 80%
                    // gives 80 and EPPT_NUMBER_PERCENT.
                    if (doittmpl[i].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER || // 量的な計算や数値
                        doittmpl[i].parameter[k].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM)
                    {
                        string sval = posval;
                        if ((pos = posval.IndexOf("s")) != -1) //秒!?
                        {
                            sval = posval.Substring(0, pos);
                            doit.parameter[k].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SECOND;
                        }
                        else if ((pos = posval.IndexOf("dB")) != -1) //デシベル!?
                        {
                            sval = posval.Substring(0, pos);
                            doit.parameter[k].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_DECIBEL;
                        }
                        else if ((pos = posval.IndexOf("%")) != -1) //%!? 
                        {
                            sval = posval.Substring(0, pos);
                            doit.parameter[k].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_PERCENT;
                        }
                        else if ((pos = posval.IndexOf("f")) != -1) //Frame!?
                        {
                            sval = posval.Substring(0, pos);
                            doit.parameter[k].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_FRAME;
                        }
                        else
                        {
                            sval = posval;
                            doit.parameter[k].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER;
                        }
                        // If the text doesn't parse, fval keeps its earlier value.
                        if (!string.IsNullOrEmpty(sval) && float.TryParse(sval, out tmpfval))
                        {
                            float v;
                            float.TryParse(sval, out v);
                            doit.parameter[k].fval = v;
                        }
                    }

                    //wait bool
                    if (doit.parameter[k].name == "wait")
                    {
                        if (doit.parameter[k].cval == "yes")
                        {
                            doit.wait = true;
                        }
                        else
                        {
                            doit.wait = false;
                        }
                    }
                   

                }
                else if (posval == string.Empty) //なかった
                {
                    doit.parameter[k].pis = E_PARSER_PARAMETER_IS.EPPI_DEFAULT;
                }
            }
            // Continue with the pairs after this value.
            onelinetvml = nextpass;
        }
         // Always the shared doit instance, never a copy.
         return doit;
    }

    /// <summary>
    /// TVML2.0の「TvmlSpecText」の文字列情報で内部情報の格納。
    /// initialize内部でParseSpecを呼び出しています。
    /// </summary>
    // TVML2.0のTvmlSpecTextでイベントの動作、プロパティを記載。- - - - - - - - - - - - - - - - - -
    void ParseSpec()
    {
        string[] r = new string[2];
        string[] parameterSpecs = new string[NUMMAXPARAMETER];
        {
            int i;
            string specPart;
            for (i = 0; i < TvmlSpecText.Length; i++)
            {

                string specLine = TvmlSpecText[i];

                // Only the first two colon-separated pieces are used.
                r = specLine.Split(':');
                if (r.Length == 1) //「:」(半角のコロン)が1つもなかった時、
                {
                    doittmpl[i].eventname = "direct";
                    specPart = r[0];
                }
                else //2つ以上あった時
                {
                    doittmpl[i].eventname = r[0];
                    specPart = r[1];

                    
                }

                // callback, codeによる分岐はなしとして
                r = specPart.Split('(');
                // The command name is the text before the first (, e.g. openmodel.
                doittmpl[i].commandname = r[0];//1行目の時は"openmodel"/r[0]<r[1]

                specPart = r[1];

                // specPart内の「)」を分割して、指定文字数以外を除去
                r = specPart.Split(')');
                // Everything after ) is dropped, leaving the comma-separated parameter list.
                specPart = r[0];
                parameterSpecs = specPart.Split(',');

                // An empty list such as title:off() splits into one empty string, so the count is
                // set to 0.
                if (parameterSpecs[0] == string.Empty)
                {

                    doittmpl[i].numparameter = 0;
                }
                else
                {
                    doittmpl[i].numparameter = parameterSpecs.Length;
                }

                int j = 0;
                do
                {
                    // The check comes first, so a command with zero parameters stores none.
                    if (j == doittmpl[i].numparameter)
                    {
                        break;
                    }

                    // "=" で区切ってプロパティ名と判定型
                    specPart = parameterSpecs[j];

                    // Each spec parameter must contain =, since r[1] is read next; dicid= yields
                    // an empty-string default.
                    r = specPart.Split('=');
                    specPart = r[0];

                    doittmpl[i].parameter[j].name = specPart;
                    specPart = r[1];

                    // Numeric defaults are tried first, so from=-1.0 becomes EPPT_NUMBER with fval
                    // -1; a default like x=0% does not parse and ends up as the string 0%.
                    if (float.TryParse(specPart, out tmpfval))
                    {
                        //   StringからFloatに変換可能
                        float fl;
                        float.TryParse(specPart,out fl);
                        doittmpl[i].parameter[j].fval = fl;

                        doittmpl[i].parameter[j].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER;
                    }
                    else if (specPart == "*")
                    {

                        doittmpl[i].parameter[j].cval = string.Empty;
                        doittmpl[i].parameter[j].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM;

                    }
                    else if (specPart == "&") //many names and character design etc...
                    {
                        doittmpl[i].parameter[j].cval = string.Empty;
                        doittmpl[i].parameter[j].type = E_PARSER_PARAMETER_TYPE.EPPT_STRING_SYSTEM;
                    }
                    else if (specPart == "$")//many contents TVML content
                    {
                        doittmpl[i].parameter[j].cval = string.Empty;
                        doittmpl[i].parameter[j].type = E_PARSER_PARAMETER_TYPE.EPPT_STRING;
                    }
                    else// standing
                    {
                        // Literal defaults such as posture=standing or wait=yes are stored as
                        // string cval.
                        doittmpl[i].parameter[j].cval = specPart;
                        doittmpl[i].parameter[j].type = E_PARSER_PARAMETER_TYPE.EPPT_STRING;
                    }



                    j++;
                    }
                while (true);
            }
        }
    }
}
