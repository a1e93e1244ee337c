/*
 * Reads a DASH MPD manifest from XML into a tree of Period, AdaptationSet, Representation and
 * segment-description objects, then turns that tree into a CommonMediaFormat.Presentation made of
 * streams, representations and fragment lists. Parse runs one forward XmlReader pass: each
 * element's object is created at its start tag and attached to its parent at its end tag, and
 * estate and sstate record which parent is current. Once the whole document is read,
 * ProcessInternal copies inherited segment descriptions down the tree, reads each representation's
 * initialization data through BoxParser, and fills in missing timescales and durations. BaseUrl
 * has to be called before Parse, because ProcessInternal already prefixes addresses with baseUrl.
 * Apply must run after Parse, because it only converts the periods that Parse collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;

namespace GalnoTra{

    /// <summary>
    /// Holds the MPD-level attributes and the parsed period tree, and carries out both the parse
    /// and the conversion. Times and durations taken from the MPD element are kept in microseconds.
    /// </summary>
    public class Mpd
    {
        /// <summary>
        /// Element names (e_) and attribute names (a_) are matched exactly, including case, against
        /// the XmlReader's Name and against its attribute indexer.
        /// </summary>
        private const string                e_MPD                           = "MPD";
        private const string                a_id                            = "id";
        private const string                a_profiles                      = "profiles";
        private const string                a_type                          = "type";
        private const string                a_availabilityStartTime         = "availabilityStartTime";
        private const string                a_publishTime                   = "publishTime";
        private const string                a_availabilityEndTime           = "availabilityEndTime";
        private const string                a_mediaPresentationDuration     = "mediaPresentationDuration";
        private const string                a_minimumUpdatePeriod           = "minimumUpdatePeriod";
        private const string                a_minBufferTime                 = "minBufferTime";
        private const string                a_timeShiftBufferDepth          = "timeShiftBufferDepth";
        private const string                a_suggestedPresentationDelay    = "suggestedPresentationDelay";
        private const string                a_maxSegmentDuration            = "maxSegmentDuration";
        private const string                a_maxSubsegmentDuration         = "maxSubsegmentDuration";

        /// <summary>
        /// id and type are kept as the raw attribute text, and each is null when its attribute is
        /// absent.
        /// </summary>
        public string                       id;
        public Profile                      profile;
        public string                       type;
        /// <summary>
        /// These three hold microseconds since 1970-01-01 UTC, produced by GetISO8601DateTime. Each
        /// is 0 when its attribute is absent.
        /// </summary>
        public UInt64                       availabilityStartTime;
        public UInt64                       publishTime;
        public UInt64                       availabilityEndTime;
        /// <summary>
        /// These are durations in microseconds produced by GetISO8601DurationUs, and each is 0 when
        /// its attribute is absent. mediaPresentationDuration is also used later to size stream
        /// durations and open-ended SegmentTimeline repeats.
        /// </summary>
        public UInt64                       mediaPresentationDuration;
        public UInt64                       minimumUpdatePeriod;
        public UInt64                       minBufferTime;
        public UInt64                       timeShiftBufferDepth;
        public UInt64                       suggestedPresentationDelay;
        public UInt64                       maxSegmentDuration;
        public UInt64                       maxSubsegmentDuration;

        /// <summary>
        /// Holds only BaseURL elements whose end tag arrives while estate is Element_MPD, which
        /// means before any Period has started.
        /// </summary>
        public List<BaseURL>                baseURLs = new List<BaseURL>();
        /// <summary>
        /// Periods are kept in document order, and each is appended at its own end tag.
        /// </summary>
        public List<Period>                 periods  = new List<Period>();

        /// <summary>
        /// Holds the directory part of the manifest's address as set by BaseUrl. Every segment and
        /// initialization address is built by putting this directly in front of a relative part. If
        /// BaseUrl was never called it stays null, and String.Format then contributes nothing for
        /// it.
        /// </summary>
        public string                       baseUrl;

        /// <summary>
        /// Keeps everything up to and including the last '/'. For example, "media/a/x.mpd" splits
        /// into "media", "a" and "x.mpd", and cutting the five characters of "x.mpd" leaves
        /// "media/a/".
        /// </summary>
        public void BaseUrl(string uri)
        {
            char[] sp = { '/' };
            string[] strArray = uri.Split(sp);
            // A string with no '/' is a single segment, so the whole string is cut and baseUrl
            // ends up with no characters.
            string file = strArray[strArray.Length - 1];
            // Only the last segment is cut, which is empty when the address ends in a slash.
            baseUrl = uri.Substring(0, uri.Length - file.Length);
        }

    	/// <summary>
    	/// Adds up an ISO 8601 duration in microseconds. Digits are collected until a designator
    	/// letter appears, and that letter then scales the collected number and adds it. Example
    	/// "PT1M30.5S": the M comes after T, so it counts as 1 minute, which is 60,000,000; then
    	/// 30.5 seconds adds 30,500,000, for a total of 90,500,000. Only the seconds part may carry
    	/// a fraction, since every other part is converted as a whole number. Null returns 0.
    	/// </summary>
    	public static UInt64 GetISO8601DurationUs(string duration)
    	{
            if (duration == null) { return 0; }
    		UInt64 durationUs = 0;
            // sb holds the digits of the component currently being read, and is cleared after each
            // designator uses them.
            char[] dur = duration.ToCharArray();
            StringBuilder sb = new StringBuilder();
            // An M before the T (or with no T) is months, after it minutes.
            int timeStart = duration.IndexOf('T');

    		for(int i = 0; i < dur.Length; i++)
    		{
    			// P and T only mark where the date and time parts begin, so they add nothing to
    			// the total.
    			if( dur[i] == 'P' || dur[i] == 'T' )continue;
    			else if( dur[i] == 'Y' )
    			{
    				// A year counts as 365 days and a month as 30.
    				durationUs += (Convert.ToUInt64(sb.ToString()) * 365 * 24 * 60 * 60 * 1000000);
    				sb.Clear();
    			}
    			else if( dur[i] == 'M' && (timeStart < 0 || i < timeStart) )
    			{
    				// Example "P1M": there is no T, so this counts as a month of 30 days, which is
    				// 2,592,000,000,000 microseconds.
    				durationUs += (Convert.ToUInt64(sb.ToString()) * 30 * 24 * 60 * 60 * 1000000);
    				sb.Clear();
    			}
    			else if( dur[i] == 'D' )
    			{
    				durationUs += (Convert.ToUInt64(sb.ToString()) * 24 * 60 * 60 * 1000000);
    				sb.Clear();
    			}
    			else if( dur[i] == 'H' )
    			{
    				durationUs += (Convert.ToUInt64(sb.ToString()) * 60 * 60 * 1000000);
    				sb.Clear();
    			}
    			else if( dur[i] == 'M' )
    			{
    				durationUs += (Convert.ToUInt64(sb.ToString()) * 60 * 1000000);
    				sb.Clear();
    			}
    			else if( dur[i] == 'S' )
    			{
    				// Seconds are parsed with the invariant culture, so the '.' decimal point
    				// works under any locale. The cast drops anything below a whole microsecond.
    				durationUs += (UInt64)((Convert.ToDouble(sb.ToString(), System.Globalization.CultureInfo.InvariantCulture) * 1000000));
    				sb.Clear();
    			}
    			else
    			{
    				// Digits and the decimal point are collected here. Any other character that is
    				// not a designator is collected too and ends up in the next conversion.
    				sb.Append(dur[i]);
    			}
    		}	
    		return durationUs;
    	}

        /// <summary>
        /// Converts an ISO 8601 date-time to microseconds since 1970-01-01 UTC, and returns 0 for
        /// null. Convert.ToDateTime parses the text with the current culture.
        /// </summary>
        public static UInt64 GetISO8601DateTime(string time)
        {
            if( time == null ) { return 0; }
    		UInt64 timeUs = 0;

            DateTime dt = Convert.ToDateTime(time);
    		// A time that carries a zone designator is parsed into local time, and ConvertTime
    		// brings it back to UTC. A time without a designator is treated as local before it is
    		// converted.
    		DateTime dt2 = TimeZoneInfo.ConvertTime(dt, TimeZoneInfo.Utc);

    		// 世界標準時を計算
    		DateTime baseTime = new DateTime(1970,1,1);

    		// Ticks count 100 ns, so the tick difference from 1970 divided by 10 gives
    		// microseconds. Example: one second past 1970-01-01 UTC is 10,000,000 ticks, which
    		// becomes 1,000,000.
    		timeUs = (UInt64)((dt2.Ticks - baseTime.Ticks));
    		return timeUs / 10;
    	}

        /// <summary>
        /// Records which of MPD, Period, AdaptationSet or Representation was opened most recently,
        /// and decides where BaseURL, SegmentBase, SegmentList, SegmentTemplate, ContentProtection
        /// and AudioChannelConfiguration are attached. It is set only on start tags and never reset
        /// at end tags, so it names the last such element opened rather than necessarily the one
        /// that encloses the current element.
        /// </summary>
        public enum Element_State
        {
    		Element_Unknown,
    		Element_MPD,
    		Element_Period,
    		Element_Adaptation,
    		Element_Representation,
    	}

    	/// <summary>
    	/// Records which segment description was opened most recently, and decides whether an
    	/// Initialization or RepresentationIndex belongs to the SegmentBase, SegmentList or
    	/// SegmentTemplate. Like estate, it changes only on start tags.
    	/// </summary>
    	public enum Segment_State
        {
    		Segment_Unknown,
    		Segment_Base,
    		Segment_List,
    		Segment_Template,
    	}

    	public enum Profile
        {
    		Profile_Unknown,
     		Profile_Full,
    		Profile_Isoff_On_Demand,
    		Profile_Isoff_Live,
    		Profile_Isoff_Main,
    		Profile_Mpeg2ts_main,
    		Profile_Mpeg2ts_Simple,
    	}

        /// <summary>
        /// Compares the whole attribute text against each profile name exactly and
        /// case-sensitively. A profiles value that lists several names, or has extra spaces,
        /// matches none of them and gives Profile_Unknown, the same result as null.
        /// </summary>
        public static Profile GetProfile(string profile)
        {
            if( profile == null) { return Profile.Profile_Unknown; }
            if( profile.Equals("urn:mpeg:dash:profile:full:2011")) { return Profile.Profile_Full; }
            if( profile.Equals("urn:mpeg:dash:profile:isoff-on-demand:2011")) { return Profile.Profile_Isoff_On_Demand; }
            if( profile.Equals("urn:mpeg:dash:profile:isoff-live:2011")) { return Profile.Profile_Isoff_Live; }
            if( profile.Equals("urn:mpeg:dash:profile:isoff-main:2011")) { return Profile.Profile_Isoff_Main; }
            if( profile.Equals("urn:mpeg:dash:profile:mp2t-main:2011")) { return Profile.Profile_Mpeg2ts_main; }
            if( profile.Equals("urn:mpeg:dash:profile:mp2t-simple:2011")) { return Profile.Profile_Mpeg2ts_Simple; }
            return Profile.Profile_Unknown;
        }

        /// <summary>
        /// Fills a SegmentTemplate pattern and puts baseUrl in front of it. Example: pattern
        /// "$RepresentationID$/s-$Number$.m4s" with id "v1" and number 5 gives baseUrl +
        /// "v1/s-5.m4s". Each identifier is replaced wherever it appears, and text without
        /// identifiers passes through unchanged.
        /// </summary>
        public static string GetUrlFormat(string format, string baseUrl, string representationId, UInt64 number, uint bandwidth, UInt64 time)
        {
            string ReplaceRepresentationID = "$RepresentationID$";
            string ReplaceNumber = "$Number$";
            string ReplaceBandwidth = "$Bandwidth$";
            string ReplaceTime = "$Time$";

            format = format.Replace(ReplaceRepresentationID, representationId);
            format = format.Replace(ReplaceNumber, Convert.ToString(number));
            format = format.Replace(ReplaceBandwidth, Convert.ToString(bandwidth));
            format = format.Replace(ReplaceTime, Convert.ToString(time));

            // No separator is added, so baseUrl must already end in '/' (as BaseUrl leaves it) for
            // a relative pattern to land in the right directory.
            return String.Format("{0}{1}", baseUrl, format);
        }

        /// <summary>
        /// Reads the MPD element's attributes while the reader is positioned on its start tag.
        /// Absent attributes become null for text fields, Profile_Unknown for the profile, and 0
        /// for times and durations.
        /// </summary>
        private void Parse(XmlReader reader)
        {
            profile = GetProfile(reader[a_profiles]);
            id = reader[a_id];
            type = reader[a_type];
            availabilityStartTime = GetISO8601DateTime(reader[a_availabilityStartTime]);
            publishTime = GetISO8601DateTime(reader[a_publishTime]);
            availabilityEndTime = GetISO8601DateTime(reader[a_availabilityEndTime]);
            mediaPresentationDuration =  GetISO8601DurationUs(reader[a_mediaPresentationDuration]);
            minimumUpdatePeriod = GetISO8601DurationUs(reader[a_minimumUpdatePeriod]);
            minBufferTime = GetISO8601DurationUs(reader[a_minBufferTime]);
            timeShiftBufferDepth = GetISO8601DurationUs(reader[a_timeShiftBufferDepth]);
            suggestedPresentationDelay = GetISO8601DurationUs(reader[a_suggestedPresentationDelay]);
            maxSegmentDuration = GetISO8601DurationUs(reader[a_maxSegmentDuration]);
            maxSubsegmentDuration = GetISO8601DurationUs(reader[a_maxSubsegmentDuration]);
        }

        /// <summary>
        /// Parsing also builds every representation's initialization data through ProcessInternal,
        /// so baseUrl must already be set when this is called.
        /// </summary>
        public void Parse(Stream stream) { ParseInternal(stream); }
        /// <summary>
        /// Adds a stream for every AdaptationSet of every parsed period to the given presentation.
        /// It relies on the per-representation presentations that Parse built.
        /// </summary>
        public void Apply(CommonMediaFormat.Presentation presentation) { ApplyInternal(presentation); }

        /// <summary>
        /// Walks the XML once. Each local below holds the most recently created object of its
        /// element kind: a start tag creates a new one and reads its attributes, text nodes fill
        /// text content, and the matching end tag attaches the object to its current parent.
        /// Because only one object per kind is held, an element must be closed before another of
        /// the same kind opens.
        /// </summary>
        private void ParseInternal(Stream stream)
        {
            XmlReader reader = XmlReader.Create(stream);

            Period                      period  = null;
            AdaptationSet               aset    = null;
            Representation              rpst    = null;
            SegmentTemplate             stmp    = null;
            SegmentTimeline             stml    = null;
            S                           s       = null;
            BaseURL                     burl    = null;
            SegmentBase                 sb      = null;
            Initialization              init    = null;
            RepresentationIndex         rpsti   = null;
            SegmentURL                  surl    = null;
            SegmentList                 slist   = null;
            ContentProtection           cp      = null;
            MsprPro                     pro     = null;
            AudioChannelConfiguration   acc     = null;

            // Both states start as unknown. Until an MPD, Period, AdaptationSet or Representation
            // opens, the end-tag handlers that test them attach nothing.
            Element_State               estate  = Element_State.Element_Unknown;
            Segment_State               sstate  = Segment_State.Segment_Unknown;

            // Holds the name of the most recent start tag and routes text content to the right
            // object. Only BaseURL and mspr:pro text is kept.
            string elementName = null;
            while (reader.Read())
            {
                // Every node, including end tags and text, is logged to the console before it is
                // handled.
                Console.WriteLine("===== is start element");
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        Console.WriteLine("===== start : {0}", reader.Name);
                        elementName = reader.Name;
                        switch (reader.Name)
                        {
                            case e_MPD:
                                estate = Element_State.Element_MPD;
                                // The MPD element's attributes go straight into this object's own
                                // fields.
                                Parse(reader);
                                break;
                            case Period.e_Period:
                                estate = Element_State.Element_Period;
                                // A new Period replaces the previous local one, which was already
                                // added to periods at its end tag. AdaptationSets that follow
                                // attach to this new object.
                                period = new Period();
                                period.Parse(reader);
                                break;
                            case AdaptationSet.e_AdaptationSet:
                                estate = Element_State.Element_Adaptation;
                                aset = new AdaptationSet();
                                aset.Parse(reader);
                                break;
                            case Representation.e_Representation:
                                estate = Element_State.Element_Representation;
                                rpst = new Representation();
                                // rpst stays the current Representation until the next one opens.
                                // Elements attached at end tags while estate is
                                // Element_Representation go to this object.
                                rpst.Parse(reader);
                                break;
                            case SegmentTemplate.e_SegmentTemplate:
                                sstate = Segment_State.Segment_Template;
                                stmp = new SegmentTemplate();
                                // Opening a template also sets sstate, so Initialization and
                                // RepresentationIndex end tags that follow attach to this
                                // template.
                                stmp.Parse(reader);
                                break;
                            case SegmentTimeline.e_SegmentTimeline:
                                stml = new SegmentTimeline();
                                // SegmentTimeline has no attributes to read. Its S children are
                                // added to stml as their end tags arrive.
                                stml.Parse(reader);
                                break;
                            case S.e_S:
                                s = new S();
                                s.Parse(reader);
                                break;
                            case BaseURL.e_BaseURL:
                                burl = new BaseURL();
                                // Only the attributes are read here. The address itself is the
                                // element's text, which arrives as the next Text node.
                                burl.Parse(reader);
                                break;
                            case SegmentBase.e_SegmentBase:
                                sstate = Segment_State.Segment_Base;
                                sb = new SegmentBase();
                                sb.Parse(reader);
                                break;
                            case Initialization.e_Initialization:
                                init = new Initialization();
                                init.Parse(reader);
                                break;
                            case RepresentationIndex.e_RepresentationIndex:
                                rpsti = new RepresentationIndex();
                                rpsti.Parse(reader);
                                break;
                            case SegmentURL.e_SegmentURL:
                                surl = new SegmentURL();
                                surl.Parse(reader);
                                break;
                            case SegmentList.e_SegmentList:
                                sstate = Segment_State.Segment_List;
                                slist = new SegmentList();
                                // The list collects SegmentURL elements as they close, and sstate
                                // now sends Initialization and RepresentationIndex to it.
                                slist.Parse(reader);
                                break;
                            case ContentProtection.e_ContentProtection:
                                cp = new ContentProtection();
                                cp.Parse(reader);
                                break;
                            // The match is on the qualified name, prefix included, so the element
                            // must use the "mspr" prefix. No attributes are read; its text becomes
                            // rmheader.
                            case MsprPro.e_mspr:
                                pro = new MsprPro();
                                break;
                            case AudioChannelConfiguration.e_AudioChannelConfiguration:
                                acc = new AudioChannelConfiguration();
                                acc.Parse(reader);
                                // A non-empty AudioChannelConfiguration is attached at its end
                                // tag. An empty one is attached here, and the jump to the
                                // end-element handler below then assigns the same object to the
                                // same field again.
                                if (!reader.IsEmptyElement) { break; }
                                if (estate == Element_State.Element_Adaptation)
                                {
                                    aset.audioChannelConfiguration = acc;
                                }
                                else if (estate == Element_State.Element_Representation)
                                {
                                    rpst.audioChannelConfiguration = acc;
                                }
                                break;
                            // Any other element is only logged along with its attribute values and
                            // is otherwise ignored.
                            default:
                                for (int i = 0; i < reader.AttributeCount; ++i)
                                {
                                    string at = reader.GetAttribute(i);
                                    Console.WriteLine("===== {0} : {1}", i, at);
                                }
                                break;
                        }
                        // A self-closing element has no end element, so it is closed here.
                        if (reader.IsEmptyElement) { goto case XmlNodeType.EndElement; }
                        // For an element that has content, its children and end tag come through
                        // later reads.
                        break;
                    case XmlNodeType.Text:
                        Console.WriteLine("===== text : {0}", reader.Value);
                        // Text that arrives before any start tag is ignored. Whitespace-only text
                        // comes through as a separate node type and reaches the default case
                        // instead.
                        if (elementName == null) { break; }
                        switch (elementName)
                        {
                            case BaseURL.e_BaseURL:
                                // Sets the address on the BaseURL object created at the matching
                                // start tag. The object already sits in its owner's list, or will
                                // be added at its end tag.
                                burl.baseUrl = reader.Value;
                                break;
                            case MsprPro.e_mspr:
                                // Keeps the element's text, which ApplyPresentation later decodes
                                // as base64.
                                pro.rmheader = reader.Value;
                                break;
                            default:
                                break;
                        }
                        break;
                    // Each end tag attaches the current object of its kind to the owner chosen by
                    // estate or sstate. Attachment happens at this point, so an owner needs its
                    // children complete before its own end tag.
                    case XmlNodeType.EndElement:
                        Console.WriteLine("===== end : {0}", reader.Name);
                        switch (reader.Name)
                        {
                            case e_MPD:
                                break;
                            case Period.e_Period:
                                // A Period joins the list only when it closes, after its
                                // AdaptationSets have been added to it.
                                periods.Add(period);
                                break;
                            case AdaptationSet.e_AdaptationSet:
                                // Requires an open Period. AdaptationSets are attached in document
                                // order, and that order later becomes the default stream id.
                                period.adaptationSets.Add(aset);
                                break;
                            case Representation.e_Representation:
                                // Representations join the AdaptationSet last opened, in document
                                // order. ApplyStream treats the first one as representative.
                                aset.representations.Add(rpst);
                                break;
                            case SegmentTemplate.e_SegmentTemplate:
                                // A SegmentTemplate that appears while estate is Element_MPD or
                                // Element_Unknown is attached to nothing.
                                if (estate == Element_State.Element_Period)
                                {
                                    period.segmentTemplate = stmp;
                                }
                                else if (estate == Element_State.Element_Adaptation)
                                {
                                    aset.segmentTemplate = stmp;
                                }
                                else if (estate == Element_State.Element_Representation)
                                {
                                    rpst.segmentTemplate = stmp;
                                }
                                break;
                            case SegmentTimeline.e_SegmentTimeline:
                                // The timeline goes to the template most recently opened.
                                stmp.segmentTimeline = stml;
                                break;
                            case S.e_S:
                                // S entries keep document order. This order is relied on when an
                                // open-ended repeat looks up the next S's start time.
                                stml.ss.Add(s);
                                break;
                            case BaseURL.e_BaseURL:
                                // The owner is whichever level estate names, so a BaseURL read
                                // while estate is Element_MPD goes to this object's own baseURLs.
                                if (estate == Element_State.Element_MPD)
                                {
                                    baseURLs.Add(burl);
                                }
                                else if (estate == Element_State.Element_Period)
                                {
                                    period.baseURLs.Add(burl);
                                }
                                else if (estate == Element_State.Element_Adaptation)
                                {
                                    aset.baseURLs.Add(burl);
                                }
                                else if (estate == Element_State.Element_Representation)
                                {
                                    rpst.baseURLs.Add(burl);
                                }
                                break;
                            case SegmentBase.e_SegmentBase:
                                // A SegmentBase at MPD level is not attached anywhere. At Period
                                // and AdaptationSet level it is copied down to representations in
                                // ProcessInternal.
                                if (estate == Element_State.Element_Period)
                                {
                                    period.segmentBase = sb;
                                }
                                else if (estate == Element_State.Element_Adaptation)
                                {
                                    aset.segmentBase = sb;
                                }
                                else if (estate == Element_State.Element_Representation)
                                {
                                    rpst.segmentBase = sb;
                                }
                                break;
                            case Initialization.e_Initialization:
                                // Chooses the owner by sstate, so the Initialization goes to the
                                // segment description kind opened most recently.
                                if (sstate == Segment_State.Segment_Base)
                                {
                                    sb.initialization = init;
                                }
                                else if (sstate == Segment_State.Segment_List)
                                {
                                    slist.initialization = init;
                                }
                                else if (sstate == Segment_State.Segment_Template)
                                {
                                    stmp.initialization = init;
                                }
                                break;
                            case RepresentationIndex.e_RepresentationIndex:
                                if (sstate == Segment_State.Segment_Base)
                                {
                                    sb.representationIndex = rpsti;
                                }
                                else if (sstate == Segment_State.Segment_List)
                                {
                                    slist.representationIndex = rpsti;
                                }
                                else if (sstate == Segment_State.Segment_Template)
                                {
                                    stmp.representationIndex = rpsti;
                                }
                                break;
                            case SegmentURL.e_SegmentURL:
                                // Each SegmentURL is appended to the list most recently opened, in
                                // document order, which also sets the order of the fragments.
                                slist.segmentURLs.Add(surl);
                                break;
                            case SegmentList.e_SegmentList:
                                // Only AdaptationSet and Representation hold a SegmentList; Period
                                // has no field for one.
                                if (estate == Element_State.Element_Adaptation)
                                {
                                    aset.segmentList = slist;
                                }
                                else if (estate == Element_State.Element_Representation)
                                {
                                    rpst.segmentList = slist;
                                }
                                break;
                            case ContentProtection.e_ContentProtection:
                                // ContentProtection entries are kept at the level where they
                                // appear. ProcessInternal may later copy a representation's
                                // entries up to its set.
                                if (estate == Element_State.Element_Adaptation)
                                {
                                    aset.contentProtections.Add(cp);
                                }
                                else if (estate == Element_State.Element_Representation)
                                {
                                    rpst.contentProtections.Add(cp);
                                }
                                break;
                            case MsprPro.e_mspr:
                                // The decoded header belongs to the ContentProtection most
                                // recently opened.
                                cp.msprPro = pro;
                                break;
                            case AudioChannelConfiguration.e_AudioChannelConfiguration:
                                if (estate == Element_State.Element_Adaptation)
                                {
                                    aset.audioChannelConfiguration = acc;
                                }
                                else if (estate == Element_State.Element_Representation)
                                {
                                    rpst.audioChannelConfiguration = acc;
                                }
                                break;
                            default:
                                Console.WriteLine("===== {0}", reader.Name);
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }

            // Runs only after the whole document has been read, because inheritance needs every
            // level's segment description to be in place.
            ProcessInternal();
        }

        /// <summary>
        /// For each representation: copies in inherited segment descriptions, reads its
        /// initialization data into rpst.presentation, lists sidx segments when there is no list or
        /// template, fills in missing timing values, and lifts content protection entries up to the
        /// set.
        /// </summary>
        private void ProcessInternal()
        {
            foreach (var period in periods)
            {
                foreach (var aset in period.adaptationSets)
                {
                    // Inheritance runs Period to AdaptationSet to Representation, and a value set
                    // at a lower level is kept. The objects are shared by reference, so a
                    // timescale filled in later for one representation shows up in every
                    // representation that shares the same template.
                    if (period.segmentBase != null && aset.segmentBase == null) { aset.segmentBase = period.segmentBase; }
                    if (period.segmentTemplate != null && aset.segmentTemplate == null) { aset.segmentTemplate = period.segmentTemplate; }
                    foreach (var rpst in aset.representations)
                    {
                        if (aset.segmentBase != null && rpst.segmentBase == null) { rpst.segmentBase = aset.segmentBase; }
                        if (aset.segmentTemplate != null && rpst.segmentTemplate == null) { rpst.segmentTemplate = aset.segmentTemplate; }
                        // A SegmentList can only come from the AdaptationSet, since Period never
                        // holds one.
                        if (aset.segmentList != null && rpst.segmentList == null) { rpst.segmentList = aset.segmentList; }

                        // Without a template, the timescale, duration and initialization are the
                        // SegmentList's, and without either, the SegmentBase's.
                        SegmentBase segments = (SegmentBase)rpst.segmentTemplate ?? rpst.segmentList ?? rpst.segmentBase;
                        // multiple is null when only a SegmentBase applies, and that is the case
                        // where segments are listed from the sidx below.
                        MultipleSegmentBaseInformation multiple = segments as MultipleSegmentBaseInformation;
                        // A representation in one file names it in its BaseURL; an initialization or
                        // segment given only as a byte range is read from that file.
                        string media = rpst.baseURLs.Count == 0 ? null : String.Format("{0}{1}", baseUrl, rpst.baseURLs[0].baseUrl);

                        // Without an initialization address, the initialization data is read from
                        // the media file itself.
                        string init = media;
                        if (segments.initialization != null && segments.initialization.sourceURL != null)
                        {
                            // An explicit Initialization sourceURL takes priority over the
                            // template's initialization pattern, and is taken relative to baseUrl.
                            init = String.Format("{0}{1}", baseUrl, segments.initialization.sourceURL);
                        }
                        else if (rpst.segmentTemplate != null && rpst.segmentTemplate.initialization_format != null)
                        {
                            // The initialization pattern is filled with the representation's id
                            // and bandwidth. $Number$ and $Time$ become 0, since initialization
                            // data has no segment number or time.
                            init = GetUrlFormat(rpst.segmentTemplate.initialization_format, baseUrl, rpst.id, 0, rpst.bandwidth, 0);
                        }

                        // The stream for the chosen initialization address. The address must not
                        // be null by this point, so a representation needs a BaseURL, an
                        // Initialization sourceURL or a template pattern.
                        var init_stream = TalreDex.CreateStream(init);

                        // Each representation gets its own presentation from its initialization
                        // data. Later steps read its first stream for timescale, duration,
                        // language and mediaInfo, and its first representation for sidx fragments.
                        rpst.presentation = new CommonMediaFormat.Presentation();
                        var init_parser = new BoxParser();
                        try
                        {
                            // A whole file is read up to its first moof, which its sidx precedes.
                            init_parser.Parse(init_stream, 0, (ulong)init_stream.Length, FourCC.moof);
                        }
                        finally
                        {
                            // The stream is closed even when parsing throws. The parsed boxes stay
                            // in init_parser for Apply and Find.
                            init_stream.Close();
                        }
                        // This runs after the stream is closed, so Apply works only from boxes
                        // already parsed.
                        init_parser.Apply(rpst.presentation);

                        if (multiple == null)
                        {
                            // The sidx lists the file's segments, back to back from its firstOffset on.
                            SidxBox sidx = (SidxBox)init_parser.Find(FourCC.sidx);
                            // Example: a sidx at byte 800 with size 100 and firstOffset 0 puts the
                            // first segment at byte 900. A referenceSize of 5000 gives the range
                            // "900-5899", and the next segment starts at 5900.
                            UInt64 offset = sidx.offset + sidx.size + sidx.firstOffset;
                            UInt64 start = sidx.earliestPresentationTime;
                            foreach (var reference in sidx.references)
                            {
                                var fragment = new CommonMediaFormat.Fragment();
                                fragment.uri = media;
                                // The range uses inclusive first and last bytes, so the last byte
                                // is the start plus referenceSize minus 1.
                                fragment.range = String.Format("{0}-{1}", offset, offset + reference.referenceSize - 1);
                                // Start times and durations stay in the sidx's own units, counted
                                // from its earliestPresentationTime.
                                fragment.start = start;
                                fragment.duration = reference.subsegmentDuration;
                                // The fragments are parked in the representation's own
                                // presentation. ApplyRepresentation copies them when the
                                // representation has no list or template.
                                rpst.presentation.streams[0].representations[0].fragments.Add(fragment);
                                offset += reference.referenceSize;
                                start += reference.subsegmentDuration;
                            }
                        }

                        // A timescale of 0 means the attribute was absent, so the media stream's
                        // timescale is used. In that case duration is not derived in the same
                        // pass.
                        if (segments.timescale == 0)
                        {
                            segments.timescale = (uint)rpst.presentation.streams[0].timescale;
                        }
                        else if (multiple != null && (multiple.duration == 0) && (rpst.presentation.streams[0].duration != 0) && (rpst.presentation.streams[0].timescale != 0))
                        {
                            // Converts the media stream duration into the segment timescale.
                            // Example: 900,000 at 90,000 per second is 10 s, so at a timescale of
                            // 1,000 the duration becomes 10,000.
                            multiple.duration = rpst.presentation.streams[0].duration * segments.timescale / rpst.presentation.streams[0].timescale;
                        }

                        // Entries are copied up only while the set has none. After the first
                        // representation with entries has filled it, the entries of later
                        // representations stay where they are.
                        if (aset.contentProtections.Count == 0 && rpst.contentProtections.Count != 0)
                        {
                            foreach (var cp in rpst.contentProtections)
                            {
                                aset.contentProtections.Add(cp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the parsed tree to the caller's presentation, which receives the new streams.
        /// </summary>
        private void ApplyInternal(CommonMediaFormat.Presentation presentation)
        {
            // ApplyPresentation walks every period itself.
            ApplyPresentation(presentation);
        }

        /// <summary>
        /// Turns each AdaptationSet into a stream and appends it to the presentation. Streams run
        /// across all periods in document order, with no separation between periods.
        /// </summary>
        private void ApplyPresentation(CommonMediaFormat.Presentation presentation)
        {
            // Sets the presentation duration in microseconds, using timescale 1,000,000, only when
            // the MPD gave one. Otherwise both fields keep their previous values.
            if (mediaPresentationDuration != 0)
            {
                presentation.duration = mediaPresentationDuration;
                presentation.timescale = 1000000;
            }

            foreach (var period in periods)
            {
                for (var i = 0; i < period.adaptationSets.Count; i++)
                {
                    var stream = new CommonMediaFormat.Stream();
                    var aset = period.adaptationSets[i];
                    if (aset.id == null)
                    {
                       // A set without an id gets its index within its Period, so sets in
                       // different periods can share an id. ApplyStream converts the id with
                       // Convert.ToUInt32, so every id must be decimal number text.
                       aset.id = Convert.ToString(i);
                    }

                    // Only the first set that carries an mspr:pro header sets up encryption. Once
                    // isEncrypted is true, later sets are not examined.
                    if (!presentation.isEncrypted)
                    {
                        foreach (var cp in aset.contentProtections)
                        {
                            if (cp.schemeIdUri != null)
                            {
                                string uuid = "uri:uuid:";
                                // The first nine characters are dropped whatever they are, and the
                                // remainder must be GUID text for new Guid to accept it.
                                string id = cp.schemeIdUri.Substring(uuid.Length);
                                if (cp.msprPro != null)
                                {
                                    presentation.isEncrypted = true;
                                    presentation.systemId = new Guid(id);
                                    // The header text collected from the mspr:pro element must be
                                    // valid base64.
                                    presentation.rmheader = Convert.FromBase64String(cp.msprPro.rmheader);
                                }
                            }
                        }
                    }

                    // The stream is filled from the set before it is added to the presentation,
                    // one stream per AdaptationSet.
                    ApplyStream(aset, stream);
                    presentation.streams.Add(stream);
                }
            }
        }

        /// <summary>
        /// Fills one stream from an AdaptationSet: its id, media type, language, timescale,
        /// duration, and one converted representation for each Representation. The set must have at
        /// least one representation, since the first is read whenever the set itself lacks a value.
        /// </summary>
        private void ApplyStream(AdaptationSet adaptationSet, CommonMediaFormat.Stream stream)
        {
            if (adaptationSet.id != null)
            {
                // Requires decimal text. ApplyPresentation has already supplied an index for sets
                // that have no id.
                stream.id = Convert.ToUInt32(adaptationSet.id);
            }

            if (adaptationSet.contentType != null)
            {
                // contentType must be exactly "video" or "audio", ignoring case. Any other
                // contentType leaves the type unset, and mimeType is not consulted.
                if (adaptationSet.contentType.ToLower().Equals("video"))
                {
                    stream.type = FourCC.vide;
                }
                else if (adaptationSet.contentType.ToLower().Equals("audio"))
                {
                    stream.type = FourCC.soun;
                }
            }
            else if (adaptationSet.mimeType != null)
            {
                // mimeType is matched by substring, so a value such as "video/mp4" counts as
                // video.
                if (adaptationSet.mimeType.ToLower().Contains("video"))
                {
                    stream.type = FourCC.vide;
                }
                else if (adaptationSet.mimeType.ToLower().Contains("audio"))
                {
                    stream.type = FourCC.soun;
                }
            }
            else
            {
                // With neither attribute on the set, the first representation's mimeType decides
                // the type.
                var rpst = adaptationSet.representations[0];
                if (rpst.mimeType != null)
                {
                    if (rpst.mimeType.ToLower().Contains("video"))
                    {
                        stream.type = FourCC.vide;
                    }
                    else if (rpst.mimeType.ToLower().Contains("audio"))
                    {
                        stream.type = FourCC.soun;
                    }
                }
            }

            // A lang on the set wins; otherwise the language comes from the first representation's
            // initialization data.
            if (adaptationSet.lang != null)
            {
                stream.language = adaptationSet.lang;
            }
            else
            {
                var rpst = adaptationSet.representations[0];
                if (rpst.presentation != null && rpst.presentation.streams[0].language != null)
                {
                    stream.language = rpst.presentation.streams[0].language;
                }
            }

            // Timing comes from the first representation's segment description, using the same
            // priority as ProcessInternal: template, then list, then base.
            var first = adaptationSet.representations[0];
            SegmentBase segments = (SegmentBase)first.segmentTemplate ?? first.segmentList ?? first.segmentBase;
            MultipleSegmentBaseInformation multiple = segments as MultipleSegmentBaseInformation;
            // After ProcessInternal this timescale is non-zero unless the initialization data also
            // gave 0.
            stream.timescale = segments.timescale;

            if (multiple == null || multiple.duration == 0)
            {
                // Scales the MPD duration from microseconds into the stream timescale. Example:
                // 60,000,000 at 90,000 per second gives 5,400,000.
                stream.duration = mediaPresentationDuration * stream.timescale / 1000000;
            }
            else
            {
                // Otherwise the template's or list's duration value is used as it stands, in its
                // own timescale.
                stream.duration = multiple.duration;
            }

            // Every Representation becomes a converted representation, in document order.
            foreach (var rpst in adaptationSet.representations)
            {
                var representation = new CommonMediaFormat.Representation();
                ApplyRepresentation(rpst, representation);
                stream.representations.Add(representation);
            }
        }

        /// <summary>
        /// Builds one converted representation: its bitrate, its mediaInfo from the initialization
        /// data, and its fragments. A SegmentList is used first, then a SegmentTemplate with a
        /// timeline, then the sidx fragments.
        /// </summary>
        private void ApplyRepresentation(Representation representation, CommonMediaFormat.Representation converted)
        {
            converted.bitrate = representation.bandwidth;
            // Requires ProcessInternal to have filled the representation's presentation.
            converted.mediaInfo = representation.presentation.streams[0].representations[0].mediaInfo;

            if (representation.segmentList != null)
            {
                // Each SegmentURL is one segment of the list's duration, in order from time 0.
                UInt64 t = 0;
                foreach (var url in representation.segmentList.segmentURLs)
                {
                    // A SegmentURL without media falls back to the representation's first BaseURL,
                    // so the list can describe byte ranges within one file.
                    var uri = url.media ?? representation.baseURLs[0].baseUrl;
                    var fragment = new CommonMediaFormat.Fragment();
                    fragment.uri = String.Format("{0}{1}", baseUrl, uri);
                    fragment.range = url.mediaRange;
                    // Example: a list duration of 4,000 with three SegmentURLs gives starts of 0,
                    // 4,000 and 8,000, in the list's timescale.
                    fragment.duration = representation.segmentList.duration;
                    fragment.start = t;
                    t = t + fragment.duration;

                    converted.fragments.Add(fragment);
                }
            }
            else if (representation.segmentTemplate != null && representation.segmentTemplate.segmentTimeline != null)
            {
                UInt64 t = 0;
                UInt64 du = 0;
                // Numbering starts at startNumber, which is 1 when the attribute is absent, and
                // increases across all S entries without resetting.
                UInt64 number = representation.segmentTemplate.startNumber;

                foreach (var s in representation.segmentTemplate.segmentTimeline.ss)
                {
                    // An S without a t attribute (read as 0) follows on from the previous one.
                    if (s.t != 0)
                    {
                        t = s.t;
                    }
                    // d and the resulting times are in the template's timescale, and every segment
                    // of this S gets the same duration.
                    du = s.d;
                    // rmax is how many segments this S produces. A value of 0 signals an
                    // open-ended repeat.
                    uint rmax = s.r;
                    if (rmax == 0 && du != 0)
                    {
                        // r="-1": the segment repeats up to the next S's t or the presentation's end.
                        List<S> ss = representation.segmentTemplate.segmentTimeline.ss;
                        int next = ss.IndexOf(s) + 1;
                        // Example: with timescale 1,000 and an MPD duration of 10,000,000
                        // microseconds, end is 10,000. From t 0 with d 4,000, rmax is (10,000 +
                        // 3,999) / 4,000 = 3, so the last segment runs past the end. If end is not
                        // after t, one segment is produced.
                        UInt64 end = (next < ss.Count && ss[next].t != 0) ? ss[next].t : mediaPresentationDuration * representation.segmentTemplate.timescale / 1000000;
                        rmax = end > t ? (uint)((end - t + du - 1) / du) : 1;
                    }
                    for (var r = 0U; r < rmax; r++)
                    {
                        var fragment = new CommonMediaFormat.Fragment();
                        // Each address is built from the current number and start time before both
                        // advance, so $Number$ and $Time$ name this segment.
                        fragment.uri = GetUrlFormat(representation.segmentTemplate.media_format, baseUrl, representation.id, number, representation.bandwidth, t);
                        number++;
                        fragment.duration = du;
                        fragment.start = t;
                        t = t + du;

                        converted.fragments.Add(fragment);
                    }
                }
            }
            else if (representation.segmentTemplate == null)
            {
                // A SegmentBase representation's segments were read from its file's sidx.
                converted.fragments.AddRange(representation.presentation.streams[0].representations[0].fragments);
            }
        }

        /// <summary>
        /// A Period's attributes together with the BaseURLs, AdaptationSets and segment
        /// descriptions attached to it during parsing.
        /// </summary>
        public class Period
        {
            public const string e_Period            = "Period";
            private const string a_id               = "id";
            private const string a_start            = "start";
            private const string a_duration         = "duration";
            private const string a_bitstreamSwitching = "bitstreamSwitching";

            public string id;
            /// <summary>
            /// start and duration are parsed as ISO 8601 durations in microseconds, and are 0 when
            /// absent.
            /// </summary>
            public UInt64 start;
            public UInt64 duration;
            public string bitstreamSwitching;

            public List<BaseURL>        baseURLs = new List<BaseURL>();
            public List<AdaptationSet>  adaptationSets  = new List<AdaptationSet>();

            /// <summary>
            /// These are set only at end tags while estate is Element_Period, and are copied down
            /// to AdaptationSets in ProcessInternal.
            /// </summary>
            public SegmentBase          segmentBase;
            public SegmentTemplate      segmentTemplate;

        	public void Parse(XmlReader reader)
        	{
        		id = reader[a_id];
                start = Mpd.GetISO8601DurationUs(reader[a_start]);
                duration = Mpd.GetISO8601DurationUs(reader[a_duration]);
                bitstreamSwitching = reader[a_bitstreamSwitching];
        	}
        }

        /// <summary>
        /// Attributes shared by AdaptationSet and Representation. Apart from the profile and the
        /// numeric width and height, they are kept as raw text, or null when absent.
        /// </summary>
        public class CommonAttributesElements
        {
        	private const string        a_profiles = "profiles";
            private const string        a_width                     = "width";
            private const string        a_height                    = "height";
            private const string        a_sar                       = "sar";
            private const string        a_frameRate                 = "frameRate";
            private const string        a_audioSamplingRate         = "audioSamplingRate";
            private const string        a_mimeType                  = "mimeType";
            private const string        a_segmentProfiles           = "segmentProfiles";
            private const string        a_codecs                    = "codecs";
            private const string        a_maximumSAPPeriod          = "maximumSAPPeriod";
            private const string        a_startWithSAP              = "startWithSAP";
            private const string        a_maxPlayoutRate            = "maxPlayoutRate";
            private const string        a_codingDependency          = "codingDependency";
            private const string        a_scanType                  = "scanType";

            public Mpd.Profile          profile;
            /// <summary>
            /// Convert.ToUInt32 turns an absent width or height into 0.
            /// </summary>
            public uint                 width;
            public uint                 height;
            public string               sar;
            public string               frameRate;
            public string               audioSamplingRate;
            public string               mimeType;
            public string               segmentProfiles;
            public string               codecs;
            public string               maximumSAPPeriod;
            public string               startWithSAP;
            public string               maxPlayoutRate;
            public string               codingDependency;
            public string               scanType;

            /// <summary>
            /// ParseInternal fills these according to estate. ProcessInternal may copy a
            /// representation's protections up to its set.
            /// </summary>
            public List<ContentProtection>      contentProtections  = new List<ContentProtection>();
            public AudioChannelConfiguration    audioChannelConfiguration;
            
        	public void Parse(XmlReader reader)
        	{
        		profile = Mpd.GetProfile(reader[a_profiles]);
                width = Convert.ToUInt32(reader[a_width]);
                height = Convert.ToUInt32(reader[a_height]);
                sar = reader[a_sar];
                frameRate = reader[a_frameRate];
                audioSamplingRate = reader[a_audioSamplingRate];
                mimeType = reader[a_mimeType];
                segmentProfiles = reader[a_segmentProfiles];
                codecs = reader[a_codecs];
                maximumSAPPeriod = reader[a_maximumSAPPeriod];
                startWithSAP = reader[a_startWithSAP];
                maxPlayoutRate = reader[a_maxPlayoutRate];
                codingDependency = reader[a_codingDependency];
                scanType = reader[a_scanType];
        	}
        }

        /// <summary>
        /// An AdaptationSet with its own attributes and the objects attached to it during parsing.
        /// Its Parse hides the base method with new and calls it first, so ParseInternal calls it
        /// on the concrete type.
        /// </summary>
        public class AdaptationSet : CommonAttributesElements
        {
        	public const string         e_AdaptationSet                = "AdaptationSet";
            private const string        a_id                            = "id";
        	private const string        a_group                         = "group";
            private const string        a_lang                          = "lang";
            private const string        a_contentType                   = "contentType";
            private const string        a_par                           = "par";
            private const string        a_minBandwidth                  = "minBandwidth";
            private const string        a_maxBandwidth                  = "maxBandwidth";
            private const string        a_minWidth                      = "minWidth";
            private const string        a_maxWidth                      = "maxWidth";
            private const string        a_minHeight                     = "minHeight";
            private const string        a_maxHeight                     = "maxHeight";
            private const string        a_minFrameRate                  = "minFrameRate";
            private const string        a_maxFrameRate                  = "maxFrameRate";
            private const string        a_segmentAlignment              = "segmentAlignment";
            private const string        a_bitstreamSwitching            = "bitstreamSwitching";
            private const string        a_subsegmentAlignment           = "subsegmentAlignment";
            private const string        a_subsegmentStartsWithSAP       = "subsegmentStartsWithSAP";

            /// <summary>
            /// Kept as text. ApplyPresentation supplies the index when the attribute is absent, and
            /// ApplyStream requires decimal text.
            /// </summary>
            public string               id;
            public string               group;
            public string               lang;
            public string               contentType;
            public string               par;
            /// <summary>
            /// The range and alignment attributes are kept as text and are not used in the
            /// conversion.
            /// </summary>
            public string               minBandwidth;
            public string               maxBandwidth;
            public string               minWidth;
            public string               maxWidth;
            public string               minHeight;
            public string               maxHeight;
            public string               minFrameRate;
            public string               maxFrameRate;
            public string               segmentAlignment;
            public string               bitstreamSwitching;
            public string               subsegmentAlignment;
            public string               subsegmentStartsWithSAP;

            public List<BaseURL>        baseURLs        = new List<BaseURL>();
            public List<Representation> representations = new List<Representation>();
            /// <summary>
            /// A value given here wins over the Period's during inheritance and is copied to
            /// representations that have none.
            /// </summary>
            public SegmentBase          segmentBase;
            public SegmentList          segmentList;
            public SegmentTemplate      segmentTemplate;

            public new void Parse(XmlReader reader)
            {
                base.Parse(reader);
                id = reader[a_id];
                group = reader[a_group];
                lang = reader[a_lang];
                contentType = reader[a_contentType];
                par = reader[a_par];
                minBandwidth = reader[a_minBandwidth];
                maxBandwidth = reader[a_maxBandwidth];
                minWidth = reader[a_minWidth];
                maxWidth = reader[a_maxWidth];
                minHeight = reader[a_minHeight];
                maxHeight = reader[a_maxHeight];
                minFrameRate = reader[a_minFrameRate];
                maxFrameRate = reader[a_maxFrameRate];
                segmentAlignment = reader[a_segmentAlignment];
                bitstreamSwitching = reader[a_bitstreamSwitching];
                subsegmentAlignment = reader[a_subsegmentAlignment];
                subsegmentStartsWithSAP = reader[a_subsegmentStartsWithSAP];
            }
        };

        /// <summary>
        /// A Representation's attributes, its attached segment descriptions and BaseURLs, and the
        /// presentation read from its initialization data.
        /// </summary>
        public class Representation : CommonAttributesElements
        {
        	public const string e_Representation            = "Representation";
            private const string        a_id                = "id";
        	private const string        a_bandwidth         = "bandwidth";
            private const string        a_qualityRanking    = "qualityRanking";
            private const string        a_dependencyId      = "dependencyId";
            private const string        a_mediaStreamStructureId = "mediaStreamStructureId";

            public string               id;
            /// <summary>
            /// Convert.ToUInt32 turns an absent bandwidth into 0. The value is used for $Bandwidth$
            /// and the converted bitrate.
            /// </summary>
            public uint                 bandwidth;
            public string               qualityRanking;
            public string               dependencyId;
            public string               mediaStreamStructureId;

            public List<BaseURL>        baseURLs        = new List<BaseURL>();

            public SegmentBase          segmentBase;
            public SegmentList          segmentList;
            public SegmentTemplate      segmentTemplate;

            /// <summary>
            /// Filled by ProcessInternal from the representation's initialization data, and read by
            /// ApplyStream and ApplyRepresentation.
            /// </summary>
            public CommonMediaFormat.Presentation presentation;

        	public new void Parse(XmlReader reader)
        	{
                base.Parse(reader);
                id = reader[a_id];
                bandwidth = Convert.ToUInt32(reader[a_bandwidth]);
                qualityRanking = reader[a_qualityRanking];
                dependencyId = reader[a_dependencyId];
                mediaStreamStructureId = reader[a_mediaStreamStructureId];
        	}
        };
        
        /// <summary>
        /// Timing and index attributes shared by all three segment description kinds. SegmentList
        /// and SegmentTemplate extend it through MultipleSegmentBaseInformation.
        /// </summary>
        public class SegmentBase
        {
        	public const string         e_SegmentBase               = "SegmentBase";
            private const string        a_timescale                 = "timescale";
            private const string        a_presentationTimeOffset    = "presentationTimeOffset";
            private const string        a_timeShiftBufferDepth      = "timeShiftBufferDepth";
            private const string        a_indexRange                = "indexRange";
            private const string        a_indexRangeExact           = "indexRangeExact";
            private const string        a_availabilityTimeOffset    = "availabilityTimeOffset";
            private const string        a_availabilityTimeComplete  = "availabilityTimeComplete";

            /// <summary>
            /// 0 means the attribute was absent. ProcessInternal then fills it from the
            /// initialization data.
            /// </summary>
            public uint                 timescale;
            public string               presentationTimeOffset;
            public string               timeShiftBufferDepth;
            /// <summary>
            /// indexRange is kept as text; the sidx is found by parsing the file from its first
            /// byte instead.
            /// </summary>
            public string               indexRange;
            public string               indexRangeExact;
            public string               availabilityTimeOffset;
            public string               availabilityTimeComplete;

            public Initialization       initialization;
            public RepresentationIndex  representationIndex;

        	public void Parse(XmlReader reader)
        	{
                timescale = Convert.ToUInt32(reader[a_timescale]);
                presentationTimeOffset = reader[a_presentationTimeOffset];
                timeShiftBufferDepth = reader[a_timeShiftBufferDepth];
                indexRange = reader[a_indexRange];
                indexRangeExact = reader[a_indexRangeExact];
                availabilityTimeOffset = reader[a_availabilityTimeOffset];
                availabilityTimeComplete = reader[a_availabilityTimeComplete];
        	}
        };
        
        /// <summary>
        /// Adds the segment duration and start number shared by SegmentList and SegmentTemplate.
        /// The timeline is only ever attached to a SegmentTemplate.
        /// </summary>
        public class MultipleSegmentBaseInformation : SegmentBase
        {
        	private const string        a_duration = "duration";
            private const string        a_startNumber = "startNumber";

            /// <summary>
            /// The duration is in timescale units and is 0 when absent, in which case
            /// ProcessInternal may derive it from the media stream.
            /// </summary>
            public UInt64               duration;
            public uint                 startNumber;

            public SegmentTimeline      segmentTimeline;

        	public new void Parse(XmlReader reader)
        	{
                base.Parse(reader);
                duration = Convert.ToUInt64(reader[a_duration]);
                // Numbering starts at 1 when startNumber is absent.
                startNumber = reader[a_startNumber] == null ? 1 : Convert.ToUInt32(reader[a_startNumber]);
        	}
        };

        /// <summary>
        /// An address plus an optional byte range, used for both Initialization and
        /// RepresentationIndex.
        /// </summary>
        public class URLType
        {
            private const string        a_sourceURL = "sourceURL";
            private const string        a_range     = "range";

            /// <summary>
            /// sourceURL is relative to Mpd.baseUrl when it is used as an initialization address.
            /// range is kept but not read in the conversion.
            /// </summary>
            public string               sourceURL;
            public string               range;

        	public void Parse(XmlReader reader)
        	{
                sourceURL = reader[a_sourceURL];
                range = reader[a_range];
        	}
        };
        
        public class Initialization : URLType
        {
        	public const string e_Initialization = "Initialization";
        };
        
        public class RepresentationIndex : URLType
        {
        	public const string e_RepresentationIndex = "RepresentationIndex";
        };

        /// <summary>
        /// One SegmentURL of a SegmentList. media can be null when the segment is a range within
        /// the representation's BaseURL file.
        /// </summary>
        public class SegmentURL
        {
        	public const string e_SegmentURL            = "SegmentURL";
            private const string        a_media         = "media";
            private const string        a_mediaRange    = "mediaRange";
            private const string        a_index         = "index";
            private const string        a_indexRange    = "indexRange";

            public string               media;
            /// <summary>
            /// mediaRange is copied as-is into the fragment's range, so it must already be in
            /// "first-last" byte form.
            /// </summary>
            public string               mediaRange;
            public string               index;
            public string               indexRange;
        	public void Parse(XmlReader reader)
        	{
                media = reader[a_media];
                mediaRange = reader[a_mediaRange];
                index = reader[a_index];
                indexRange = reader[a_indexRange];
        	}
        };
        
        /// <summary>
        /// A SegmentList whose SegmentURLs are appended by ParseInternal in document order. Its
        /// Parse only runs the inherited attribute reading.
        /// </summary>
        public class SegmentList : MultipleSegmentBaseInformation
        {
        	public const string e_SegmentList = "SegmentList";
            public List<SegmentURL> segmentURLs = new List<SegmentURL>();

        	public new void Parse(XmlReader reader)
        	{
                base.Parse(reader);
        	}
        };
        
        /// <summary>
        /// A SegmentTemplate: media_format and initialization_format are patterns that GetUrlFormat
        /// fills in.
        /// </summary>
        public class SegmentTemplate : MultipleSegmentBaseInformation
        {
        	public const string e_SegmentTemplate   = "SegmentTemplate";
            private const string        a_media     = "media";
            private const string        a_index     = "index";
            private const string        a_initialization = "initialization";
            private const string        a_bitstreamSwitching = "bitstreamSwitching";

            public string               media_format;
            public string               index;
            public string               initialization_format;
            public string               bitstreamSwitching;

        	public new void Parse(XmlReader reader)
        	{
                base.Parse(reader);
                media_format = reader[a_media];
                index = reader[a_index];
                initialization_format = reader[a_initialization];
                bitstreamSwitching = reader[a_bitstreamSwitching];
        	}
        };

        /// <summary>
        /// Holds the S entries of a timeline in document order. The element has no attributes to
        /// read.
        /// </summary>
        public class SegmentTimeline
        {
        	public const string e_SegmentTimeline = "SegmentTimeline";
            public List<S> ss = new List<S>();

        	public void Parse(XmlReader reader)
        	{
        	}
        };

        /// <summary>
        /// One SegmentTimeline entry, with start time t and duration d in the template's timescale,
        /// and its segment count.
        /// </summary>
        public class S
        {
        	public const string e_S = "S";
            private const string        a_t = "t";
            private const string        a_d = "d";
            private const string        a_r = "r";

            public UInt64               t;
            public UInt64               d;
            public uint                 r;

        	public void Parse(XmlReader reader)
        	{
                // An absent t or d converts to 0.
                t = Convert.ToUInt64(reader[a_t]);
                d = Convert.ToUInt64(reader[a_d]);
                // r is kept as the number of segments; r="-1" (repeat to the next S or the end)
                // is kept as 0 and counted when the timeline is applied.
                int repeat = Convert.ToInt32(reader[a_r]);
                // Examples: no r gives 1 segment, r="2" gives 3, and r="-1" gives 0, meaning count
                // later.
                r = repeat < 0 ? 0 : (uint)repeat + 1;
        	}
        };

        /// <summary>
        /// A BaseURL, whose address comes from its element text rather than from an attribute and
        /// is stored in baseUrl.
        /// </summary>
        public class BaseURL
        {
        	public const string e_BaseURL               = "BaseURL";
            private const string        a_serviceLocation         = "serviceLocation";
            private const string        a_byteRange               = "byteRange";
            private const string        a_availabilityTimeOffset  = "availabilityTimeOffset";
            private const string        a_availabilityTimeComplete = "availabilityTimeComplete";

            public string               serviceLocation;
            public string               byteRange;
            public string               availabilityTimeOffset;
            public string               availabilityTimeComplete;
            /// <summary>
            /// This address is relative and is always combined with Mpd.baseUrl when used.
            /// </summary>
            public string               baseUrl;

        	public void Parse(XmlReader reader)
        	{
                serviceLocation = reader[a_serviceLocation];
                byteRange = reader[a_byteRange];
                availabilityTimeOffset = reader[a_availabilityTimeOffset];
                availabilityTimeComplete = reader[a_availabilityTimeComplete];
        	}
        };

        /// <summary>
        /// Common descriptor attributes (schemeIdUri, value, id) used by ContentProtection and
        /// AudioChannelConfiguration.
        /// </summary>
        public class DescriptorType
        {
            private const string        a_schemeIdUri = "schemeIdUri";
            private const string        a_value       = "value";
            private const string        a_id          = "id";

            public string               schemeIdUri;
            public string               value;
            public string               id;

        	public void Parse(XmlReader reader)
        	{
                schemeIdUri = reader[a_schemeIdUri];
                value       = reader[a_value];
                id          = reader[a_id];
        	}
        }

        /// <summary>
        /// A content protection descriptor. msprPro is attached when an mspr:pro child closes
        /// inside it.
        /// </summary>
        public class ContentProtection : DescriptorType
        {
        	public const string e_ContentProtection = "ContentProtection";
            public MsprPro msprPro;
            
            public new void Parse(XmlReader reader)
        	{
                base.Parse(reader);
        	}
        }

        /// <summary>
        /// Holds only the text of an mspr:pro element, stored as rmheader and decoded from base64
        /// in ApplyPresentation.
        /// </summary>
        public class MsprPro
        {
            public const string e_mspr = "mspr:pro";
            public string rmheader;
        }

        /// <summary>
        /// An audio channel descriptor, attached to the AdaptationSet or Representation named by
        /// estate.
        /// </summary>
        public class AudioChannelConfiguration : DescriptorType
        {
        	public const string e_AudioChannelConfiguration = "AudioChannelConfiguration";
            
            public new void Parse(XmlReader reader)
        	{
                base.Parse(reader);
        	}
        }
    }
};
