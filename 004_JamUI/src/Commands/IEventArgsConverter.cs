/*
 * Contract for turning a value, with a parameter, into another object.
 */
namespace Jam.UI.Commands
{
    public interface IEventArgsConverter
    {
        object Convert(object value, object parameter);
    }
}
