/// <summary>
/// Integer rectangle with exclusive right and bottom edges: PtInRect accepts x from left up to
/// right - 1. Width and Height are plain differences, so they turn negative when the edges are
/// inverted. Example: (0,0,10,5) has width 10 and contains (9,4) but not (10,4).
/// </summary>
public struct ARectI
{
		public int	left;
		public int	top;
		public int	right;
		public int	bottom;

		public ARectI(int _left, int _top, int _right, int _bottom)
		{ left=_left; top=_top; right=_right; bottom=_bottom; }
		public ARectI(ARectI rc)	// 복사 constructor
		{ left=rc.left; top=rc.top; right=rc.right; bottom=rc.bottom; }

		// operators added for efficiency
		public override bool Equals(object obj)
		{
			if(obj is ARectI)
				return this == (ARectI)obj;
			else
				return false;
		}

		/// <summary>
		/// XORs the four edges. Equal rectangles always hash alike, but so do rectangles with the
		/// same edges in a different order, such as (1,2,3,4) and (4,3,2,1), which both give 4.
		/// </summary>
		public override int GetHashCode() {
			return left ^ top ^ right ^ bottom;
		}

		public static bool operator !=(ARectI rc1, ARectI rc2)
		{ return (rc1.left  != rc2.left  || rc1.top != rc2.top || rc1.right != rc2.right || rc1.bottom != rc2.bottom); }
		public static bool operator ==(ARectI rc1, ARectI rc2)
		{ return (rc1.left == rc2.left && rc1.top == rc2.top && rc1.right == rc2.right && rc1.bottom == rc2.bottom); }
		/// <summary>
		/// Addition and subtraction work edge by edge, e.g. (1,2,3,4) + (1,1,1,1) gives (2,3,4,5).
		/// </summary>
		public static ARectI operator +(ARectI rc1, ARectI rc2)
		{ return new ARectI(rc1.left + rc2.left, rc1.top + rc2.top, rc1.right + rc2.right, rc1.bottom + rc2.bottom); }
		public static ARectI operator -(ARectI rc1, ARectI rc2)
		{ return new ARectI(rc1.left - rc2.left, rc1.top - rc2.top, rc1.right - rc2.right, rc1.bottom - rc2.bottom); }

		public int Width()						// fetch rectangle width
		{ return right-left; }
        public int Height()						// fetch rectangle height
		{ return bottom-top; }
        public void SetRect(int _left, int _top, int _right, int _bottom)
		{ left = _left; top = _top; right = _right; bottom = _bottom; }
        public bool PtInRect(int x, int y)		// 화면에서와 동일하며 마지막 라인과 마지막 위치는 체크하지 않음.
		{ return x>=left && x<right && y>=top && y<bottom; }
        /// <summary>
        /// IsRectNull is true only when all four edges are 0, while IsEmpty is also true for any
        /// rectangle of zero width or height, such as (5,5,5,9).
        /// </summary>
        public bool IsRectNull()
		{ return (left==0 && top==0 && right==0 && bottom==0); }
        public bool IsEmpty()					// returns TRUE when the width and/or height are 0
		{ return (Width()==0 || Height()==0); }
        public void Clear()
		{ left = top = right = bottom = 0; }
		/// <summary>
		/// Moves the edges inward: (0,0,10,10) deflated by (2,3) gives (2,3,8,7), with width 6 and
		/// height 4. Deflating by more than half the size crosses the edges and yields a negative
		/// width.
		/// </summary>
		public void Deflate(int x, int y)			// amounts to subtract from edges of given rect
		{ left += x; top += y; right -= x; bottom -= y; }
		public void Deflate(ARectI rc)
		{ left += rc.left; top += rc.top; right -= rc.right; bottom -= rc.bottom; }
		public void Deflate(int l, int t, int r, int b)
		{ left += l; top += t; right -= r; bottom -= b; }
		/// <summary>
		/// The mirror of Deflate: (2,3,8,7) inflated by (2,3) returns to (0,0,10,10).
		/// </summary>
		public void Inflate(int x, int y)			// amount to add to edges of given rect
		{ left -= x; top -= y; right += x; bottom += y; }
		public void Inflate(ARectI rc)
		{ left -= rc.left; top -= rc.top; right += rc.right; bottom += rc.bottom; }
		public void Inflate(int l, int t, int r, int b)
		{ left -= l; top -= t; right += r; bottom += b; }
		public void Offset(int x, int y)			// moves the rectangle by given offsets
		{ left += x; top += y; right += x; bottom += y; }
		// Set operations
		public static ARectI operator &(ARectI rc1, ARectI rc2)						// intersection location
		{
			// Empty inputs, or rectangles that only touch at an edge, give (0,0,0,0); otherwise
			// the result is the overlap. Example: (0,0,10,10) & (5,5,15,15) gives (5,5,10,10),
			// while (0,0,5,5) & (5,0,9,5) gives the zero rectangle because 5 >= 5.
			if(rc1.IsEmpty() || rc2.IsEmpty()) return new ARectI(0,0,0,0);
			// no intersection
			if(rc1.left >= rc2.right || rc2.left >= rc1.right || rc1.top >= rc2.bottom || rc2.top >= rc1.bottom) 
				return new ARectI(0,0,0,0);
			return new ARectI(
				(rc1.left>rc2.left) ?rc1.left :rc2.left,
				(rc1.top>rc2.top)	?rc1.top :rc2.top,
				(rc1.right<rc2.right)  ?rc1.right :rc2.right,
				(rc1.bottom<rc2.bottom)?rc1.bottom:rc2.bottom);
		}
		/// <summary>
		/// Returns the bounding box of both, ignoring an empty input. Example: (0,0,2,2) |
		/// (5,5,6,6) gives (0,0,6,6), which also covers the gap between them.
		/// </summary>
		public static ARectI operator |(ARectI rc1, ARectI rc2)						// union
		{
			if(rc1.IsEmpty())	return rc2;
			if(rc2.IsEmpty())	return rc1;
			return new ARectI(
				(rc1.left<rc2.left)	?rc1.left	:rc2.left,
				(rc1.top<rc2.top)	?rc1.top	:rc2.top,
				(rc1.right>rc2.right)	?rc1.right	:rc2.right,
				(rc1.bottom>rc2.bottom)	?rc1.bottom	:rc2.bottom);
		}
};
/// <summary>
/// Float counterpart of ARectI, with the same half-open edges and operators. Comparisons use exact
/// float equality, so IsEmpty needs a width or height of exactly 0.0f.
/// </summary>
public struct ARectF
{
		public float	left;
		public float	top;
		public float	right;
		public float	bottom;

		public ARectF(float _left, float _top, float _right, float _bottom)
		{ left=_left; top=_top; right=_right; bottom=_bottom; }

		public ARectF(ARectF rc)	// 복사 constructor
		{ left=rc.left; top=rc.top; right=rc.right; bottom=rc.bottom; }

		// operators added for efficiency
		public override bool Equals(object obj)
		{
			if(obj is ARectF)
				return this == (ARectF)obj;
			else
				return false;
		}

		/// <summary>
		/// Each edge is truncated to int before the XOR, so rectangles that differ only in
		/// fractions, like left 0.2 and 0.7, hash alike; == still tells them apart.
		/// </summary>
		public override int GetHashCode() {
			return (int)left ^ (int)top ^ (int)right ^ (int)bottom;
		}

		public static bool operator !=(ARectF rc1, ARectF rc2)
		{ return (rc1.left  != rc2.left  || rc1.top != rc2.top || rc1.right != rc2.right || rc1.bottom != rc2.bottom); }
		public static bool operator ==(ARectF rc1, ARectF rc2)
		{ return (rc1.left == rc2.left && rc1.top == rc2.top && rc1.right == rc2.right && rc1.bottom == rc2.bottom); }
		public static ARectF operator +(ARectF rc1, ARectF rc2)
		{ return new ARectF(rc1.left + rc2.left, rc1.top + rc2.top, rc1.right + rc2.right, rc1.bottom + rc2.bottom); }
		public static ARectF operator -(ARectF rc1, ARectF rc2)
		{ return new ARectF(rc1.left - rc2.left, rc1.top - rc2.top, rc1.right - rc2.right, rc1.bottom - rc2.bottom); }

		public float Width()						// fetch rectangle width
		{ return right-left; }
        public float Height()						// fetch rectangle height
		{ return bottom-top; }
        public void SetRect(float _left, float _top, float _right, float _bottom)
		{
			left = _left;
			top = _top;
			right = _right;
			bottom = _bottom;
		}
        /// <summary>
        /// Right and bottom are excluded, so with right = 10, x = 9.999 is inside and x = 10.0 is
        /// outside.
        /// </summary>
        public bool PtInRect(float x, float y)		// 화면에서와 동일하며 마지막 라인과 마지막 위치는 체크하지 않음.
		{ return x>=left && x<right && y>=top && y<bottom; }
        public bool IsRectNull()
		{ return (left==0.0f && top==0.0f && right==0.0f && bottom==0.0f); }
        public bool IsEmpty()						// returns TRUE when the width and/or height are 0
		{ return (Width()==0.0f || Height()==0.0f); }
        public void Clear()					// makes the rectangle completely clear.
		{ left = top = right = bottom = 0.0f; }		
		public void Deflate(float x, float y)			// amounts to subtract from edges of given rect
		{ left += x; top += y; right -= x; bottom -= y; }
		public void Deflate(ARectF rc)
		{ left += rc.left; top += rc.top; right -= rc.right; bottom -= rc.bottom; }
		public void Deflate(float l, float t, float r, float b)
		{ left += l; top += t; right -= r; bottom -= b; }
		public void Inflate(float x, float y)			// amount to add to edges of given rect
		{ left -= x; top -= y; right += x; bottom += y; }
		public void Inflate(ARectF rc)
		{ left -= rc.left; top -= rc.top; right += rc.right; bottom += rc.bottom; }
		public void Inflate(float l, float t, float r, float b)
		{ left -= l; top -= t; right += r; bottom += b; }
		public void Offset(float x, float y)		// moves the rectangle by given offsets
		{ left += x; top += y; right += x; bottom += y; }
		// Set operations
		public static ARectF operator &(ARectF rc1, ARectF rc2)						// intersection location
		{
			// Uses the same overlap rules as ARectI: edges that only touch count as no
			// intersection.
			if(rc1.IsEmpty() || rc2.IsEmpty()) return new ARectF(0.0f,0.0f,0.0f,0.0f);
			// no intersection
			if(rc1.left >= rc2.right || rc2.left >= rc1.right || rc1.top >= rc2.bottom || rc2.top >= rc1.bottom) 
				return new ARectF(0.0f,0.0f,0.0f,0.0f);
			return new ARectF(
				(rc1.left>rc2.left) ?rc1.left :rc2.left,
				(rc1.top>rc2.top)	?rc1.top :rc2.top,
				(rc1.right<rc2.right)  ?rc1.right :rc2.right,
				(rc1.bottom<rc2.bottom)?rc1.bottom:rc2.bottom);
		}
		public static ARectF operator |(ARectF rc1, ARectF rc2)						// union
		{
			if(rc1.IsEmpty())	return rc2;
			if(rc2.IsEmpty())	return rc1;
			return new ARectF(
				(rc1.left<rc2.left)	?rc1.left	:rc2.left,
				(rc1.top<rc2.top)	?rc1.top	:rc2.top,
				(rc1.right>rc2.right)	?rc1.right	:rc2.right,
				(rc1.bottom>rc2.bottom)	?rc1.bottom	:rc2.bottom);
		}
};
