// SHAPE (to be replaced): math
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float this[int index] { get => 0; set { } }
        public static Vector2 zero => default;
        public static Vector2 one => default;
        public static Vector2 up => default;
        public static Vector2 down => default;
        public static Vector2 left => default;
        public static Vector2 right => default;
        public float magnitude => 0;
        public float sqrMagnitude => 0;
        public Vector2 normalized => default;
        public void Normalize() { }
        public void Set(float newX, float newY) { }
        public static float Distance(Vector2 a, Vector2 b) => 0;
        public static float Angle(Vector2 from, Vector2 to) => 0;
        public static float Dot(Vector2 lhs, Vector2 rhs) => 0;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => default;
        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta) => default;
        public static Vector2 Scale(Vector2 a, Vector2 b) => default;
        public static Vector2 operator +(Vector2 a, Vector2 b) => default;
        public static Vector2 operator -(Vector2 a, Vector2 b) => default;
        public static Vector2 operator -(Vector2 a) => default;
        public static Vector2 operator *(Vector2 a, float d) => default;
        public static Vector2 operator *(float d, Vector2 a) => default;
        public static Vector2 operator /(Vector2 a, float d) => default;
        public static bool operator ==(Vector2 lhs, Vector2 rhs) => false;
        public static bool operator !=(Vector2 lhs, Vector2 rhs) => false;
        public static implicit operator Vector3(Vector2 v) => default;
        public static implicit operator Vector2(Vector3 v) => default;
        public override bool Equals(object other) => false;
        public override int GetHashCode() => 0;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0; }
        public float this[int index] { get => 0; set { } }
        public static Vector3 zero => default;
        public static Vector3 one => default;
        public static Vector3 up => default;
        public static Vector3 down => default;
        public static Vector3 left => default;
        public static Vector3 right => default;
        public static Vector3 forward => default;
        public static Vector3 back => default;
        public float magnitude => 0;
        public float sqrMagnitude => 0;
        public Vector3 normalized => default;
        public void Normalize() { }
        public void Set(float newX, float newY, float newZ) { }
        public static Vector3 Normalize(Vector3 value) => default;
        public static float Magnitude(Vector3 vector) => 0;
        public static float SqrMagnitude(Vector3 vector) => 0;
        public static float Distance(Vector3 a, Vector3 b) => 0;
        public static float Angle(Vector3 from, Vector3 to) => 0;
        public static float Dot(Vector3 lhs, Vector3 rhs) => 0;
        public static Vector3 Cross(Vector3 lhs, Vector3 rhs) => default;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => default;
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => default;
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) => default;
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta) => default;
        public static Vector3 Scale(Vector3 a, Vector3 b) => default;
        public static Vector3 Project(Vector3 vector, Vector3 onNormal) => default;
        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) => default;
        public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) => default;
        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength) => default;
        public static Vector3 Min(Vector3 lhs, Vector3 rhs) => default;
        public static Vector3 Max(Vector3 lhs, Vector3 rhs) => default;
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) => default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => default;
        public static Vector3 operator -(Vector3 a, Vector3 b) => default;
        public static Vector3 operator -(Vector3 a) => default;
        public static Vector3 operator *(Vector3 a, float d) => default;
        public static Vector3 operator *(float d, Vector3 a) => default;
        public static Vector3 operator /(Vector3 a, float d) => default;
        public static bool operator ==(Vector3 lhs, Vector3 rhs) => false;
        public static bool operator !=(Vector3 lhs, Vector3 rhs) => false;
        public override bool Equals(object other) => false;
        public override int GetHashCode() => 0;
        public override string ToString() => "";
        public string ToString(string format) => "";
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => default;
        public Vector3 eulerAngles { get; set; }
        public static Quaternion Euler(float x, float y, float z) => default;
        public static Quaternion Euler(Vector3 euler) => default;
        public static Quaternion LookRotation(Vector3 forward) => default;
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) => default;
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) => default;
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) => default;
        public static Quaternion AngleAxis(float angle, Vector3 axis) => default;
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => default;
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => default;
        public static Quaternion Inverse(Quaternion rotation) => default;
        public static float Angle(Quaternion a, Quaternion b) => 0;
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => default;
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => default;
        public static bool operator ==(Quaternion lhs, Quaternion rhs) => false;
        public static bool operator !=(Quaternion lhs, Quaternion rhs) => false;
        public override bool Equals(object other) => false;
        public override int GetHashCode() => 0;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1; }
        public static Color white => default;
        public static Color black => default;
        public static Color red => default;
        public static Color green => default;
        public static Color blue => default;
        public static Color yellow => default;
        public static Color cyan => default;
        public static Color magenta => default;
        public static Color grey => default;
        public static Color gray => default;
        public static Color clear => default;
        public float this[int index] { get => 0; set { } }
        public static Color Lerp(Color a, Color b, float t) => default;
        public static Color operator +(Color a, Color b) => default;
        public static Color operator -(Color a, Color b) => default;
        public static Color operator *(Color a, Color b) => default;
        public static Color operator *(Color a, float b) => default;
        public static Color operator *(float b, Color a) => default;
        public static Color operator /(Color a, float b) => default;
        public static bool operator ==(Color lhs, Color rhs) => false;
        public static bool operator !=(Color lhs, Color rhs) => false;
        public static implicit operator Vector4(Color c) => default;
        public static implicit operator Color(Vector4 v) => default;
        public override bool Equals(object other) => false;
        public override int GetHashCode() => 0;
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => default;
        public static implicit operator Color32(Color c) => default;
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public bool Contains(Vector2 point) => false;
        public bool Contains(Vector3 point) => false;
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 min { get; set; }
        public Vector3 max { get; set; }
        public bool Contains(Vector3 point) => false;
        public bool Intersects(Bounds bounds) => false;
        public void Encapsulate(Vector3 point) { }
        public void Expand(float amount) { }
        public void Expand(Vector3 amount) { }
        public void Encapsulate(Bounds bounds) { }
        public Vector3 ClosestPoint(Vector3 point) => default;
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) => default;
    }

    public struct RaycastHit
    {
        public Collider collider => null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => null;
        public Rigidbody rigidbody => null;
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static int NameToLayer(string layerName) => 0;
        public static string LayerToName(int layer) => null;
        public static int GetMask(params string[] layerNames) => 0;
        public static implicit operator int(LayerMask mask) => 0;
        public static implicit operator LayerMask(int intVal) => default;
    }

    public struct Mathf
    {
        public const float PI = 3.14159274F;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = 0.0174532924F;
        public const float Rad2Deg = 57.29578F;
        public static readonly float Epsilon = float.Epsilon;
        public static float Sin(float f) => 0;
        public static float Cos(float f) => 0;
        public static float Tan(float f) => 0;
        public static float Asin(float f) => 0;
        public static float Acos(float f) => 0;
        public static float Atan(float f) => 0;
        public static float Atan2(float y, float x) => 0;
        public static float Sqrt(float f) => 0;
        public static float Abs(float f) => 0;
        public static int Abs(int value) => 0;
        public static float Min(float a, float b) => 0;
        public static float Min(params float[] values) => 0;
        public static int Min(int a, int b) => 0;
        public static int Min(params int[] values) => 0;
        public static float Max(float a, float b) => 0;
        public static float Max(params float[] values) => 0;
        public static int Max(int a, int b) => 0;
        public static int Max(params int[] values) => 0;
        public static float Pow(float f, float p) => 0;
        public static float Exp(float power) => 0;
        public static float Log(float f, float p) => 0;
        public static float Log(float f) => 0;
        public static float Log10(float f) => 0;
        public static float Ceil(float f) => 0;
        public static float Floor(float f) => 0;
        public static float Round(float f) => 0;
        public static int CeilToInt(float f) => 0;
        public static int FloorToInt(float f) => 0;
        public static int RoundToInt(float f) => 0;
        public static float Sign(float f) => 0;
        public static float Clamp(float value, float min, float max) => 0;
        public static int Clamp(int value, int min, int max) => 0;
        public static float Clamp01(float value) => 0;
        public static float Lerp(float a, float b, float t) => 0;
        public static float LerpAngle(float a, float b, float t) => 0;
        public static float InverseLerp(float a, float b, float value) => 0;
        public static float MoveTowards(float current, float target, float maxDelta) => 0;
        public static float MoveTowardsAngle(float current, float target, float maxDelta) => 0;
        public static float SmoothStep(float from, float to, float t) => 0;
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) => 0;
        public static float Repeat(float t, float length) => 0;
        public static float PingPong(float t, float length) => 0;
        public static float DeltaAngle(float current, float target) => 0;
        public static bool Approximately(float a, float b) => false;
        public static float PerlinNoise(float x, float y) => 0;
        public static bool IsPowerOfTwo(int value) => false;
        public static int NextPowerOfTwo(int value) => 0;
    }

    public sealed class Random
    {
        public static int seed { get; set; }
        public static float value => 0;
        public static float Range(float min, float max) => 0;
        public static int Range(int min, int max) => 0;
        public static void InitState(int seed) { }
        public static Vector3 insideUnitSphere => default;
        public static Vector2 insideUnitCircle => default;
        public static Vector3 onUnitSphere => default;
        public static Quaternion rotation => default;
    }

}
