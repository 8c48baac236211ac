/// <summary>
/// Holds four integers in a fixed order. The constructor sets all four at once, and each can later
/// be read or changed on its own; nothing links the values or checks their range.
/// </summary>
internal class QuadInts {
    private int firstValue;
    private int secondValue;
    private int thirdValue;
    private int fourthValue;
    public int FirstValue {
        get {return firstValue;}
        set {firstValue = value;}}
    public int SecondValue {
        get {return secondValue;}
        set {secondValue = value;}}
    public int ThirdValue {
        get {return thirdValue;}
        set {thirdValue = value;}}
    public int FourthValue {
        get {return fourthValue;}
        set {fourthValue = value;}}
    public QuadInts (int first, int second, int third, int fourth) {
        FirstValue = first;
        SecondValue = second;
        ThirdValue = third;
        FourthValue = fourth;
    }
}
