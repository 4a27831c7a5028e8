using ImageGear.Core;
using ImageGear.Processing.ImageClean;
using System;

namespace A
{
    /// <summary>
    /// This class defines some constant values used for the page objects detection.
    /// </summary>
    class PageDetectionConstants
    {
        // constants based on result of statistical analysis
        // different preset values of x or y resolutions overridden by measured resolution
        public const double IdealResolutionX = 11811.023622047243; // "ideal" X resolution
        public const double IdealResolutionY = 11811.023622047243; // "ideal" Y resolution
        public const double MaxAssemblyError = 8;                  // maximum possible assembly error along page border (in mm)
        public const double MaxUndefinedBorder = 4;                // maximum "undefined border" area along page border (in mm)
        public const double LetterScaleFactor = .95;               // maximum deviation from letter format page (which usually has scaling factor 0.95 while printing)
        public const double A4ScaleFactor = 1.05;                  // maximum deviation from A4 format page (which usually has scaling factor 1.05 while printing)
        public const int MinResolution = 80;                       // minimum possible resolution (in dpi)
    }

    /// <summary>
    /// This class defines constant values used for mark detection methods.
    /// </summary>
    class MarkDetectionConstants
    {
        public const ImGearICUnits Units = ImGearICUnits.MM;                          // measuring unit
        public const double MinMarkWidth = 1;                                          // mark width, if less - ignored
        public const double MinMarkLength = 3;                                         // mark length, if less - ignored
        public const ImGearICDirection Direction = ImGearICDirection.HORIZONTAL;       // search mark direction, default = horizontal
        public const int MaxStraightStep = 4;                                          // maximum scanning step for straight runs
        public const int MaxInclinedStep = 2;                                          // maximum scanning step for inclined runs
        public const double MaxScanArea = 10;                                          // maximum scanned area for probability page object (in mm)
        public const double MaxWhiteBand = 10;                                         // maximum white band between marks on the same scanline (in mm)
        public const double MaxWhitePixelPercent = 0.5;                                // maximum percent of "white" marks pixels in black background
        public const int MaxBlackPixelPercent = 3;                                     // maximum percent of "black" marks pixels in white background
        public const int FailedScanlineRate = 2;                                       // optimal rate of failed scanlines number to the total number of scanlines on one page border
    }

    /// <summary>
    /// This class defines constant values used for mark detection method based on full search algorithm.
    /// </summary>
    class FullSearchConstants
    {        
        public const ImGearICUnits Units = ImGearICUnits.MM;                          // measuring unit
        public const double MaxScanAreaWidth = 10;                                     // maximum width of the scanning area (defined from page borders)
        public const double SearchStep = 1;                                            // recommended search step (within the scanning area)
        public const ImGearICDirection Direction = ImGearICDirection.HORIZONTAL;       // search mark direction, default = horizontal
        public const double GapWidth = 1;                                              // recommended width of the gap - unscanned step (within the scanning area)
    }

    /// <summary>
    /// This class defines internal constant values.
    /// </summary>
    class StateConstants
    {        
        /// <summary>
        /// These values are negative so they cannot be confused with a valid index.
        /// </summary>
        public const int NoObject = -1;        // defines no object state value
        public const int CheckState = -2;      // defines check state for called function
    }

    /// <summary>
    /// This class defines the mode of page objects detection.
    /// </summary>
    class DetectionMode
    {        
        public const int Asymmetrical = 1;         // used for all page borders assymetrical
        public const int OppositeSymmetrical = 2;  // used for opposite page borders symmetrical 
        public const int AllSymmetrical = 3;       // used for all page borders symmetrical
        public const int AllBorders = 4;           // used for all page borders 
        /// <summary>
        /// This value must stay distinct from the four fixed modes above.
        /// </summary>
        public const int Undefined = 5;            // detection mode is not defined, will be set according to user options
    }

    /// <summary>
    ///  This class defines a data object for page detection.
    /// </summary>
    class PageObjectRun
    {
        public int ObjectIndex;   // current mark index (in single run)
        public int SetIndex;      // child part (associated mark index) of current mark
        public ImGearRectangle Bounds;
    }

    class DependentSet
    {
        public int Index;
        public ImGearRectangle Bounds;
        public LBE Children; // collections of associated child parts for current mark

        public DependentSet()
        {
            Children = default( LBE );
        }
    }

    class DependentObject
    {
        public int Index;
        public ImGearRectangle Bounds;
        public LBE Members; // collections of connected marks for current group (object)

        public DependentObject()
        {
            Members = default( LBE );
        }
    }

    /// <summary>
    ///  Page Mark - Gap - Mark support class.
    /// </summary>
    class PageMarkGapSupport
    {
        /// <summary>
        /// Construct grouping (objects) information (page objects detection).
        /// </summary>
        /// <param name="image">Parent image.</param>
        /// <param name="groups">Array of marks.</param>
        /// <returns>True if success, false otherwise.</returns>
        internal static bool BuildObjectGroups( KBB image, MBE groups )
        {
            int left, right, previousLeft, previousRight, collisionLeft, collisionRight;
            LBE o_firstIndex = new LBE();
            LBE o_secondIndex = new LBE();
            LBE o_currentSIndex;
            LBE o_previousSIndex;
            KBE o_scanLine = new KBE();

            // get DIB attributes
            int imageWidth = ( (ImGearDIB)image ).Width;     // image width
            int imageHeight = ( (ImGearDIB)image ).Height;   // image height

            // init object
            NBE.C( ref o_scanLine );

            // create current scanline record; dimension to image width
            NBE.D( ref o_scanLine, imageWidth );

            // init scanned lines attributes
            NBE.K( ref o_firstIndex );
            NBE.K( ref o_secondIndex );

            // create associated attributes just as scanline
            NBE.E( ref o_firstIndex, imageWidth );
            NBE.E( ref o_secondIndex, imageWidth );

            o_currentSIndex = o_firstIndex;
            o_previousSIndex = o_secondIndex;

            // and the results are generated...
            for ( int line = 0; line < imageHeight; line++ )
            {
                // swap the variables
                LBE o_temp = o_currentSIndex;
                o_currentSIndex = o_previousSIndex;
                o_previousSIndex = o_temp;

                // check for new marks
                ReadScanLine( ref o_scanLine, image, line );

                // enlarge the current index array if needed
                NBE.E( ref o_currentSIndex, o_scanLine.B );

                o_currentSIndex.A = o_scanLine.B;

                // save the scanned line
                for ( int segment = 0; segment < o_scanLine.B; segment++ )
                {
                    PageObjectRun o_ratingPageObject = ( PageObjectRun )NBE.G( o_currentSIndex, segment );
                    // check if the attributes object is null
                    if ( o_ratingPageObject == null )
                    {
                        // yes it is, we need to pre-allocate it
                        o_ratingPageObject = new PageObjectRun();

                        NBE.H( ref o_currentSIndex, segment, o_ratingPageObject );
                    }

                    // set current attributes page object
                    JBE o_lineSegment = o_scanLine.G[ segment ];
                    o_ratingPageObject.Bounds.Top = line;
                    o_ratingPageObject.Bounds.Bottom = o_ratingPageObject.Bounds.Top /* current line */;
                    o_ratingPageObject.Bounds.Left = o_lineSegment.A;
                    o_ratingPageObject.Bounds.Right = o_lineSegment.B;

                    // -1 marks a run that is not yet assigned. The collision loop below relies on
                    // this value to detect a first contact.
                    o_ratingPageObject.SetIndex = -1;
                    o_ratingPageObject.ObjectIndex = -1;
                }

                // scan new lines
                int nStartIndex = 0;
                for ( int current = 0; current < o_currentSIndex.A; current++ )
                {
                    PageObjectRun o_posibleMark = ( PageObjectRun )NBE.G( o_currentSIndex, current ); // the possible object

                    // start with analyze the X coord
                    left = o_posibleMark.Bounds.Left;
                    right = o_posibleMark.Bounds.Left + o_posibleMark.Bounds.Width - 1;

                    // the Y coord is implicit, scan the previous line
                    for ( int previousCount = o_previousSIndex.A, previous = nStartIndex; previous < previousCount; previous++ )
                    {
                        PageObjectRun o_previousMark = ( PageObjectRun )NBE.G( o_previousSIndex, previous ); // the object

                        // collision test
                        previousLeft = o_previousMark.Bounds.Left;
                        previousRight = o_previousMark.Bounds.Left + o_previousMark.Bounds.Width - 1;
                        // The previous run is widened by one pixel on each side, so runs that only
                        // touch at a corner or edge also count as connected. For example, previous
                        // 5..9 and current 10..12 give max(4, 10) = 10 and min(10, 12) = 10, so
                        // they collide.
                        collisionLeft = Math.Max( previousLeft - 1, left );
                        collisionRight = Math.Min( previousRight + 1, right );

                        // A previous run that ends more than one pixel left of the current run
                        // cannot touch it. The loop moves on to the next previous run without
                        // breaking.
                        if ( previousRight + 1 >= left )
                        {
                            if ( collisionLeft <= collisionRight )
                            {
                                // A run with exactly the same left and right edges as the run
                                // above only extends that set downward by one line. The search
                                // stops here, so this run joins no other set.
                                if ( Math.Abs( left - previousLeft ) + Math.Abs( right - previousRight ) == 0 )
                                {
                                    DependentSet o_sameSet = ( DependentSet )NBE.G( groups.A, o_previousMark.SetIndex );

                                    // the objects are union, use one index for both of them
                                    o_posibleMark.SetIndex = o_previousMark.SetIndex;
                                    o_posibleMark.ObjectIndex = o_previousMark.ObjectIndex;

                                    // update the dependent set
                                    o_sameSet.Bounds.Bottom++;

                                    break;
                                }

                                // This is the first contact for the current run: a new dependent
                                // set is created, the set is registered with the owning object,
                                // and the new and previous sets are linked as children of each
                                // other.
                                if ( o_posibleMark.ObjectIndex == -1 )
                                {
                                    DependentSet o_newDependentSet = new DependentSet();   // new group definition

                                    // there is a new object generated, we must to save it
                                    int nDepIndex;
                                    DependentObject o_ownerObject = ( DependentObject )NBE.G( groups.B, o_previousMark.ObjectIndex );

                                    // add to the dep set
                                    o_newDependentSet.Bounds = o_posibleMark.Bounds;
                                    NBE.K( ref o_newDependentSet.Children );

                                    // add the new dep set to the deps array
                                    nDepIndex = NBE.M( ref groups.A, o_newDependentSet );

                                    // associate the new dep set with previous set
                                    DependentSet o_addedSet = ( DependentSet )NBE.G( groups.A, nDepIndex );
                                    NBE.M( ref o_ownerObject.Members, nDepIndex );

                                    NBE.M( ref o_addedSet.Children, o_previousMark.SetIndex );
                                    NBE.M( ref ( ( DependentSet )NBE.G( groups.A, o_previousMark.SetIndex ) ).Children, nDepIndex );

                                    // associate the current possible object with new dep set
                                    o_posibleMark.ObjectIndex = o_previousMark.ObjectIndex;
                                    o_posibleMark.SetIndex = nDepIndex;
                                }
                                else
                                {
                                    DependentObject o_dependentObject = ( DependentObject )NBE.G( groups.B, o_posibleMark.ObjectIndex );    // current object
                                    DependentObject o_previousObject = ( DependentObject )NBE.G( groups.B, o_previousMark.ObjectIndex );    // the previous object

                                    DependentSet pdpSet = ( DependentSet )NBE.G( groups.A, o_posibleMark.SetIndex );
                                    DependentSet ndpSet = ( DependentSet )NBE.G( groups.A, o_previousMark.SetIndex );                  // and it's dependent set

                                    // associate dep sets
                                    NBE.M( ref pdpSet.Children, o_previousMark.SetIndex );
                                    NBE.M( ref ndpSet.Children, o_posibleMark.SetIndex );

                                    // test for different marks (with different indexes)
                                    // the previous operations has already modified auxiliary indexes
                                    if ( o_posibleMark.ObjectIndex != o_previousMark.ObjectIndex )
                                    {
                                        // that is: associate both dependent sets
                                        NBE.J( ref o_dependentObject.Members, ref o_previousObject.Members );

                                        // clear the associated set for previous object
                                        NBE.I( ref o_previousObject.Members );

                                        // globalize the indexes in the scanlines
                                        int nObsoleteIndex = o_previousMark.ObjectIndex;
                                        int kk;

                                        // change all previous marks
                                        for ( kk = 0; kk < o_previousSIndex.A; kk++ )
                                        {
                                            // change the previous (allocated) marks
                                            PageObjectRun o_obsoletePoMark = ( PageObjectRun )NBE.G( o_previousSIndex, kk );

                                            if ( o_obsoletePoMark.ObjectIndex == nObsoleteIndex )
                                                o_obsoletePoMark.ObjectIndex = o_posibleMark.ObjectIndex;
                                        }

                                        // change the current marks
                                        for ( kk = 0; kk < o_currentSIndex.A; kk++ )
                                        {
                                            // change the current (allocated) marks
                                            PageObjectRun o_obsoletePoMark = ( PageObjectRun )NBE.G( o_currentSIndex, kk );

                                            if ( o_obsoletePoMark.ObjectIndex == nObsoleteIndex )
                                                o_obsoletePoMark.ObjectIndex = o_posibleMark.ObjectIndex;
                                        }

                                        // reassociate deps index
                                        o_previousMark.ObjectIndex = o_posibleMark.ObjectIndex;
                                    }
                                }
                            }
                            else
                            {
                                // the segments are sorted, no further collisions on this line
                                break;
                            }
                        }
                    }

                    // here we are with a null object to return
                    if ( o_posibleMark.ObjectIndex == -1 )
                    {
                        // create the new set of objects
                        DependentObject o_newObject = new DependentObject();   // new group definition
                        DependentSet o_adependentSet = new DependentSet();
                        int nIndex = -1;

                        // add to the dep set
                        o_adependentSet.Bounds = o_posibleMark.Bounds;
                        o_adependentSet.Index = 0;
                        NBE.K( ref o_adependentSet.Children );

                        // add this a-set to the array
                        nIndex = NBE.M( ref groups.A, o_adependentSet );

                        NBE.K( ref o_newObject.Members );
                        NBE.M( ref o_newObject.Members, nIndex );

                        o_posibleMark.SetIndex = nIndex;

                        nIndex = NBE.M( ref groups.B, o_newObject );
                        o_posibleMark.ObjectIndex = nIndex;
                    }
                }  // for X
            } // for Y

            return true;
        }

        /// <summary>
        /// Reads the segments of one image line.
        /// </summary>
        /// <param name="scanLine">Receives the line segments.</param>
        /// <param name="image">Source image.</param>
        /// <param name="lineIndex">Current scan index.</param>
        /// <returns>True if success, false otherwise.</returns>
        internal static bool ReadScanLine( ref KBE scanLine, KBB image, int lineIndex )
        {
            int imageHeight;
            int segment = 0;

            // get DIB attributes
            imageHeight = ( (ImGearDIB)image ).Height;   // image height

            // test the index value
            if ( lineIndex > imageHeight )
                return false;

            int segmentCount, runIndex;
            int[] runs = image.D[ lineIndex ];   // current index array
            const int firstRun = 1;              // the first length range

            // preset the number of lines returned (but don't alter it if run enlarging is needed)
            segmentCount = ( runs[ 0 ] - 1 ) / 2 - 1;
            // The buffer is only enlarged, never shrunk, so a buffer sized for a wider line keeps
            // its capacity. The live segment count is kept separately in B.
            if ( scanLine.A < segmentCount )
                NBE.D( ref scanLine, segmentCount );

            segment = 0;
            runIndex = firstRun;
            for ( ; segment < segmentCount; segment++ )
            {
                // left segment value
                scanLine.G[ segment ].A = runs[ runIndex ];
                runIndex++;

                // right segment value
                scanLine.G[ segment ].B = runs[ runIndex ] - 1;
                runIndex++;
            }

            // and update
            scanLine.B = segment;

            return true;
        }

        /// <summary>
        /// Construct grouping information (page marks detection).
        /// </summary>
        /// <param name="image">Parent image.</param>
        /// <param name="groups">Output grouping information.</param>
        /// <param name="searchBitonal">True to search bitonal images.</param>
        /// <param name="minOverlap">Minimum overlap of segments on neighbouring lines.</param>
        /// <param name="step">Step.</param>
        /// <returns>True if success, false otherwise.</returns>
        internal static bool BuildMarkGroups( KBB image, ref KBE groups, bool searchBitonal, int minOverlap, int step )
        {
            int overlapLeft;
            int currentLeft, currentRight, previousLeft, previousRight, previousGroup, group, startIndex;
            bool hasCollision = false;
            bool isNewGroup;
            KBE o_currentScanLine = new KBE();
            KBE o_previousScanLine = new KBE();

            int imageWidth = ( (ImGearDIB)image ).Width; // Image width.
            int imageHeight = ( (ImGearDIB)image ).Height; // Image height.

            NBE.C( ref o_currentScanLine );
            NBE.C( ref o_previousScanLine );

            NBE.D( ref o_currentScanLine, imageWidth );
            NBE.D( ref o_previousScanLine, imageWidth );

            KBE o_currentLine = o_currentScanLine;
            KBE o_previousLine = o_previousScanLine;

            // Only every step-th line is read, so "previous line" means the last line processed,
            // which is step lines above. A step of zero would never advance this loop.
            for ( int line = 0; line < imageHeight; line += step )
            {
                KBE o_line = o_currentLine;
                o_currentLine = o_previousLine;
                o_previousLine = o_line;

                JBE[] o_scaningLineSegments = o_currentLine.G;
                JBE[] o_lineSegments = o_previousLine.G;

                ReadScanLine( ref o_currentLine, image, line );

                startIndex = 0;

                for ( int current = 0; current < o_currentLine.B; current++ )   // Main loop.
                {
                    currentLeft = o_scaningLineSegments[ current ].A;
                    currentRight = o_scaningLineSegments[ current ].B;
                    isNewGroup = true;
                    group = -1;

                    int previous;
                    int previousCount = o_previousLine.B;
                    hasCollision = false;

                    for ( previous = startIndex; previous < previousCount; previous++ )
                    {
                        previousLeft = o_lineSegments[ previous ].A;
                        previousRight = o_lineSegments[ previous ].B;
                        previousGroup = o_lineSegments[ previous ].C;

                        overlapLeft = Math.Max( previousLeft - 1, currentLeft );

                        // Both runs are widened by one pixel before the overlap is measured, so
                        // with minOverlap 0 touching runs already join. For example, 5..9 and
                        // 10..12 give 10 - 10 = 0, which is >= 0.
                        if ( Math.Min( previousRight + 1, currentRight ) - overlapLeft >= minOverlap )
                        {
                            if ( isNewGroup )
                            {
                                // The first previous run that overlaps extends its group with the
                                // current run. Further overlaps on this line then merge their
                                // groups into that one.
                                if ( !NBE.P( ref groups, previousGroup, currentLeft, line, currentRight ) )
                                    return false;

                                group = previousGroup;
                                isNewGroup = false;
                                hasCollision = true;
                            }
                            else
                            {
                                if ( previousGroup != group )
                                {
                                    int obsoleteGroup = previousGroup;

                                    // Two groups meet through the current run, so the previous
                                    // group is folded into the current group. Its label is then
                                    // replaced on the rest of the previous line and on the runs
                                    // already handled on this line.
                                    NBE.Q( ref groups, group, previousGroup );

                                    int p;

                                    for ( p = previous; p <= previousCount; p++ )
                                    {
                                        if ( o_lineSegments[ p ].C == obsoleteGroup )
                                            o_lineSegments[ p ].C = group;
                                    }

                                    for ( p = 0; p < current; p++ )
                                    {
                                        if ( o_scaningLineSegments[ p ].C == obsoleteGroup )
                                            o_scaningLineSegments[ p ].C = group;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Once an overlap has been found, the first previous run that fails
                            // the overlap test ends the search. The next current run restarts one
                            // run earlier, because a long previous run can overlap several current
                            // runs.
                            if ( hasCollision )
                            {
                                startIndex = previous - 1;

                                break;
                            }
                        }
                    }

                    // Runs that join no existing group open a new group whose bounds cover just
                    // this run on this line.
                    if ( isNewGroup )
                        group = NBE.F( ref groups, currentLeft, line, currentRight, line );

                    o_scaningLineSegments[ current ].C = group;
                }

                // Group storage grows by 2048 entries whenever fewer than two free slots remain.
                // This is checked once per line, after all of that line's runs are added.
                if ( groups.C > groups.A - 2 )
                {
                    groups.A += 2048;
                    groups.G = ( JBE[] )RAB.K( groups.G, groups.A );
                }
            }

            return true;
        }

        /// <summary>
        /// Construct grouping information (page marks detection).
        /// </summary>
        /// <param name="image">Parent image.</param>
        /// <param name="groups">Output grouping information.</param>
        /// <param name="start">Scan start point.</param>
        /// <param name="end">Scan end point.</param>
        /// <param name="step">Step.</param>
        /// <param name="testBorder">Test specified border.</param>
        /// <param name="minOverlap">Overlap of segments on neighbouring lines that must be exceeded.</param>
        /// <param name="border">Border to test (0 left, 1 right, 2 top, 3 bottom).</param>
        /// <param name="options">Mark detection options.</param>
        /// <param name="searchBlack">Search black images.</param>
        /// <returns>True if success, false otherwise.</returns>
        internal static bool BuildBorderMarkGroups( KBB image, ref LBE groups, int start, int end, int step, int testBorder, int minOverlap, int border, ImGearICBorderOptions options, bool searchBlack )
        {
            int segment;
            bool boolResult = true;
            int left, right, previousLeft, previousRight, previousGroup, overlapLeft;
            int borderSize = 0;
            int imageWidth, startIndex, previous, previousCount;
            bool hasCollision = false;
            bool isNewGroup;
            int group;
            KBE o_currentLine, o_previousLine, o_tempLine, o_dummy;
            int nStepCount;
            bool test = false;
            bool boolIsStepAllowed = true;

            // A zero step would never move towards end and would loop forever, so it is rejected
            // at once.
            if ( step == 0 )
                return false;

            imageWidth = ( (ImGearDIB)image ).Width;
            o_currentLine = new KBE();
            o_previousLine = new KBE();

            boolResult &= NBE.C( ref o_currentLine );
            boolResult &= NBE.C( ref o_previousLine );
            boolResult &= NBE.D( ref o_currentLine, imageWidth );
            boolResult &= NBE.D( ref o_previousLine, imageWidth );

            // When searching black areas with options, runs are clipped to the configured size of
            // the selected border. Without options, the border size is the full image width.
            if ( searchBlack )
            {
                if ( options != null )
                {
                    switch ( border )
                    {
                        case 0:
                            borderSize = options.nLeftBorderSize;
                            break;
                        case 1:
                            borderSize = options.nRightBorderSize;
                            break;
                        case 2:
                            borderSize = options.nTopBorderSize;
                            break;
                        case 3:
                            borderSize = options.nBottomBorderSize;
                            break;
                    }
                }
                else
                {
                    borderSize = imageWidth;
                }
            }

            if ( boolResult )
            {
                o_tempLine = o_currentLine;
                o_dummy = o_previousLine;

                nStepCount = start;
                // The loop runs in either direction: forward with a positive step up to end, or
                // backward with a negative step down to end, both inclusive.
                for ( ; step > 0 && nStepCount <= end || step < 0 && nStepCount >= end; nStepCount += step )
                {
                    if ( searchBlack )
                    {
                        // With no options, new groups are only created on the start line. Later
                        // lines can still extend those groups.
                        if ( Math.Abs( nStepCount - start ) > 0 && options == null )
                            boolIsStepAllowed = false;
                    }
                    else
                    {
                        // Once a long run has been seen, or the border test is forced, new groups
                        // stop being created more than 5 lines away from the start line.
                        if ( test && Math.Abs( nStepCount - start ) > 5 )
                            boolIsStepAllowed = false;
                    }

                    KBE o_line = o_tempLine;
                    o_tempLine = o_dummy;
                    o_dummy = o_line;
                    JBE[] o_scanLine = o_tempLine.G;
                    JBE[] o_previousScanLine = o_dummy.G;

                    ReadScanLine( ref o_tempLine, image, nStepCount );

                    if ( searchBlack )
                    {
                        if ( options == null )
                        {
                            // With no options, only the first segment of the start line is kept.
                            if ( nStepCount == start )
                                o_tempLine.B = Math.Min( o_tempLine.B, 1 );
                        }
                        else
                        {
                            for ( segment = 0; segment < o_tempLine.B; segment++ )
                            {
                                // Segments are in left-to-right order, so the first segment
                                // starting past the border size ends the list. A segment that
                                // crosses the border is cut at borderSize.
                                if ( o_scanLine[ segment ].A > borderSize )
                                    break;

                                o_scanLine[ segment ].B = Math.Min( o_scanLine[ segment ].B, borderSize );
                            }

                            o_tempLine.B = segment;
                        }
                    }

                    startIndex = 0;
                    for ( segment = 0; segment < o_tempLine.B; segment++ )
                    {
                        left = o_scanLine[ segment ].A;
                        right = o_scanLine[ segment ].B;

                        if ( !test )
                        {
                            // A run longer than a third of the image width, and never less than 2
                            // pixels, sets the test flag used to limit later group creation.
                            if ( right - left > Math.Max( imageWidth / 3, 2 ) )
                                test = true;
                        }

                        isNewGroup = true;
                        group = -1;
                        previousCount = o_dummy.B;
                        hasCollision = false;

                        for ( previous = startIndex; previous < previousCount; previous++ )
                        {
                            previousLeft = o_previousScanLine[ previous ].A;
                            previousRight = o_previousScanLine[ previous ].B;
                            previousGroup = o_previousScanLine[ previous ].C;
                            // A previous run with group -1 belongs to no group. It is skipped
                            // before any collision, and it ends the search after one.
                            if ( previousGroup == -1 )
                            {
                                if ( !hasCollision )
                                    continue;

                                startIndex = previous - 1;

                                break;
                            }

                            overlapLeft = Math.Max( previousLeft - 1, left );

                            // Unlike BuildMarkGroups, the widened overlap must exceed minOverlap,
                            // so with minOverlap 0 runs that only touch do not join.
                            if ( Math.Min( previousRight + 1, right ) - overlapLeft > minOverlap )
                            {
                                if ( isNewGroup )
                                {
                                    if ( !NBE.N( ref groups, previousGroup, left, nStepCount, right ) )
                                        return false;

                                    group = previousGroup;
                                    isNewGroup = false;
                                    hasCollision = true;
                                }
                                else
                                {
                                    if ( previousGroup != group )
                                    {
                                        int obsoleteGroup = previousGroup;
                                        if ( !NBE.O( ref groups, group, obsoleteGroup ) )
                                            return false;

                                        int p;

                                        for ( p = previous; p <= previousCount; p++ )
                                        {
                                            if ( o_previousScanLine[ p ].C == obsoleteGroup )
                                                o_previousScanLine[ p ].C = group;
                                        }

                                        for ( p = 0; p < segment; p++ )
                                        {
                                            if ( o_scanLine[ p ].C == obsoleteGroup )
                                                o_scanLine[ p ].C = group;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if ( hasCollision )
                                {
                                    startIndex = previous - 1;
                                    break;
                                }
                            }
                        }

                        if ( isNewGroup )
                        {
                            // When new groups are no longer allowed, the run is labelled -1. Runs
                            // on the next line then skip it.
                            if ( boolIsStepAllowed )
                                group = NBE.L( ref groups, left, nStepCount, right, nStepCount );
                            else
                                group = -1;
                        }

                        o_scanLine[ segment ].C = group;
                    }

                    // A nonzero testBorder forces the test flag on after the first processed line
                    // only.
                    if ( testBorder != 0 )
                    {
                        testBorder = 0;
                        test = true;
                    }
                }
            }

            return boolResult;
        }

        /// <summary>
        /// Function returns first segment's length in current index.
        /// </summary>
        /// <param name="scanLine">Scanline (array of previously found segments).</param>
        /// <returns>Length of first segment that begins from the left edge of scanline.</returns>
        internal static int GetLeadingSegmentLength( ref KBE scanLine )
        {
            int left = 0;
            int right = 0;
            int length = 0;

            if ( scanLine.B > 0 )
            {
                left = scanLine.G[ 0 ].A;
                right = scanLine.G[ 0 ].B;

                // Only a segment that starts at column 0 counts. For example, a first segment of
                // 0..4 gives 5, and one of 3..8 gives 0.
                if ( left == 0 )
                    length = right - left + 1;
            }

            return length;
        }

        /// <summary>
        /// Calculates segments parameters based on the scan line.
        /// </summary>
        /// <param name="scanLine">Scanline to process.</param>
        /// <returns>True if success, false otherwise.</returns>
        internal static bool CalculateSegmentBounds( ref KBE scanLine )
        {
            int segment;
            int size = 0;
            // The size is reset first, so an empty line leaves C at 0 and the method returns
            // false.
            scanLine.C = 0;

            // Here A and C are the horizontal edges, and B and D are the vertical ones. The first
            // entry seeds the minimum and maximum values.
            int left = scanLine.G[ 0 ].A;
            int right = scanLine.G[ 0 ].C;
            int top = scanLine.G[ 0 ].B;
            int bottom = scanLine.G[ 0 ].D;

            if ( scanLine.B >= 1 )
            {
                for ( segment = 0; segment < scanLine.B; segment++ )
                {
                    // get size
                    size += scanLine.G[ segment ].C - scanLine.G[ segment ].A + 1;

                    // compare
                    left = Math.Min( left, scanLine.G[ segment ].A );
                    right = Math.Max( right, scanLine.G[ segment ].C );
                    top = Math.Min( top, scanLine.G[ segment ].B );
                    bottom = Math.Max( bottom, scanLine.G[ segment ].D );
                }

                scanLine.D.Left = left;
                scanLine.D.Right = right;
                scanLine.D.Top = top;
                scanLine.D.Bottom = bottom;
                scanLine.C = size;

                return true;
            }

            return false;
        }
    }
}
