/*
 * Caches a function's result. The first read of Value runs the function, and later reads return
 * the stored result until Reset marks it stale.
 */
using System;
namespace AudioEngine.Common
{
    public class Proxy<T>
    {
        bool _shouldCompute = true;

        T _value;
        readonly Func<T> _function;
        public T Value
        {
            get
            {
                if(_shouldCompute)
                {
                    // The flag is cleared before the call, so if the function throws, later reads
                    // return the old value until Reset.
                    _shouldCompute = false;
                    _value = _function.Invoke();
                }
                return _value;
            }
        }
        public Proxy(Func<T> function) 
        {
            _function = function;
        }
        public void Reset()
        {
            _shouldCompute = true;
        }
    }
}
