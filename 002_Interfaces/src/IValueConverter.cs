/// <summary>
/// Converts between a module value and the variable value of a ValueComponent, using Scale and
/// Offset from the converter tag.
/// </summary>
public interface IValueConverter
{
  float Scale { get; set; }
  float Offset { get; set; }
  object Convert(object value);
  object ConvertBack(object value);
}
