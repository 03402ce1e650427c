/*
 * Holds golf course data as static state for the whole program: a course ID string, a coordinate
 * number string, and nine List<object> collections that start empty. Each property is a plain get
 * and set over its backing field with no checks. Readers therefore share the same list instance,
 * and any setter replaces the list for every later reader.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System.IO;

public static class GolfCourseData
{
	/// <summary>
	/// Both strings stay empty until a caller sets them, and they keep their value across scene
	/// loads.
	/// </summary>
	private static string golfCourseID = string.Empty;
	public static string GolfCourseID {
		get {
			return golfCourseID;
		}
		set {
			golfCourseID = value;
		}
	}
	
	private static string coordinateNo = string.Empty;
	public static string CoordinateNo {
		get {
			return coordinateNo;
		}
		set {
			coordinateNo = value;
		}
	}
	
	private static List<object> tee = new List<object>();
	public static List<object> Tee {
		get {
			return tee;
		}
		set {
			tee = value;
		}
	}

	/// <summary>
	/// green
	/// </summary>
	private static List<object> green = new List<object>();
	public static List<object> Green {
		get {
			return green;
		}
		set {
			green = value;
		}
	}

	private static List<object> course = new List<object>();
	public static List<object> Course {
		get {
			return course;
		}
		set {
			course = value;
		}
	}

	private static List<object> courseDetail = new List<object>();
	public static List<object> CourseDetail {
		get {
			return courseDetail;
		}
		set {
			courseDetail = value;
		}
	}
	
	private static List<object> location = new List<object>();
	public static List<object> Location {
		get {
			return location;
		}
		set {
			location = value;
		}
	}

	private static List<object> locationDetail = new List<object>();
	public static List<object> LocationDetail {
		get {
			return locationDetail;
		}
		set {
			locationDetail = value;
		}
	}

	/// <summary>
	/// Inside this class the name File refers to this property, so System.IO.File calls here would
	/// need the full name.
	/// </summary>
	private static List<object> file = new List<object>();
	public static List<object> File {
		get {
			return file;
		}
		set {
			file = value;
		}
	}

	private static List<object> advice = new List<object>();
	public static List<object> Advice {
		get {
			return advice;
		}
		set {
			advice = value;
		}
	}
	
	private static List<object> rate = new List<object>();
	public static List<object> Rate {
		get {
			return rate;
		}
		set {
			rate = value;
		}
	}
}
