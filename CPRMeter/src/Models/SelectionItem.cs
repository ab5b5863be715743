/*
 * Generic bindable entry for a picker or list: an integer id, a typed value and a display name.
 * Setters notify only on a change. ToString returns Name, so controls that render items as text
 * show the name.
 */
using System;
using Prism.Mvvm;

namespace CPRMeter.Models
{
    public class SelectionItem<T> : BindableBase
    {
        int _id;
        T _value;
        string _name;

        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged();
            }
        }
        public T Value 
        {
            get => _value;
            set
            {
                // object.Equals handles null on either side and compares boxed value types by
                // value, so T can be either a reference or a value type.
                if (Equals(_value, value))
                    return;

                _value = value;
                OnPropertyChanged();
            } 
        }
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value))
                    return;

                _name = value;
                OnPropertyChanged();
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
