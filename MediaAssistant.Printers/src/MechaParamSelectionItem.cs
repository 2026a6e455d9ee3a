/*
 * Pairs a display name with a value of any type, for use as one selectable choice.
 */
namespace MediaAssistant.Printers {
    public class MechaParamSelectionItem<T> {
        public string Name { get; set; }
        public T Value { get; set; }
    }
}
