/// <summary>
/// Mutable reference-type holders for one to ten values of independent types, with public fields
/// value_0 upward matching the type parameters in order. Because they are classes, a caller and a
/// callee that share one instance see each other's writes to its fields, unlike a struct copy.
/// </summary>
public class CReturnTuple<T0>
{
    public T0 value_0;
};
public class CReturnTuple<T0, T1>
{
    public T0 value_0;
    public T1 value_1;
};
public class CReturnTuple<T0, T1, T2>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
};
public class CReturnTuple<T0, T1, T2, T3>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
    public T3 value_3;
};
public class CReturnTuple<T0, T1, T2, T3, T4>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
    public T3 value_3;
    public T4 value_4;
};
public class CReturnTuple<T0, T1, T2, T3, T4, T5>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
    public T3 value_3;
    public T4 value_4;
    public T5 value_5;
};
public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
    public T3 value_3;
    public T4 value_4;
    public T5 value_5;
    public T6 value_6;
};
public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6, T7>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
    public T3 value_3;
    public T4 value_4;
    public T5 value_5;
    public T6 value_6;
    public T7 value_7;
};
public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6, T7, T8>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
    public T3 value_3;
    public T4 value_4;
    public T5 value_5;
    public T6 value_6;
    public T7 value_7;
    public T8 value_8;
};
/// <summary>
/// Ten values is the largest form declared; more values need another class or a tuple stored inside
/// one of these fields.
/// </summary>
public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9>
{
    public T0 value_0;
    public T1 value_1;
    public T2 value_2;
    public T3 value_3;
    public T4 value_4;
    public T5 value_5;
    public T6 value_6;
    public T7 value_7;
    public T8 value_8;
    public T9 value_9;
};
