using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Brimerel.Drivers.Libraries
{
    /// <summary>
    /// This class provides access to methods used to handle thread-safe
    /// data access and manipulation.
    /// </summary>
    public class ParametersProvider<T>
        where T : new()
    {
        /// <summary>
        /// Initializes a new <see cref="ParametersProvider{T}"/> instance.
        /// </summary>
        public ParametersProvider()
            : this( new T() )
        {
        }

        /// <summary>
        /// Initializes a new <see cref="ParametersProvider{T}"/> instance with
        /// the submitted parameters value.
        /// </summary>
        public ParametersProvider( T parameters )
            : this( parameters, parameters )
        {
        }

        /// <summary>
        /// Initializes a new <see cref="ParametersProvider{T}"/> instance with
        /// the submitted lock value.
        /// </summary>
        public ParametersProvider( object lockValue )
            : this( lockValue, new T() )
        {
        }

        /// <summary>
        /// Initializes a new <see cref="ParametersProvider{T}"/> instance with
        /// the submitted parameters value and lock value.
        /// </summary>
        public ParametersProvider( object lockValue, T parameters )
        {
            // When built from parameters alone, the parameters object itself is the lock. Any
            // other code that locks on that same object then contends with every Accessor.
            mParameters = parameters;
            mLockValue = lockValue;
        }

        #region Accessor
        /// <summary>
        /// This class provides the thread-safe access to the
        /// Parameters.
        /// </summary>
        [SuppressMessage( "Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible",
            Justification = "Nested class is the only way to be friend with the parent class" )]
        public class Accessor : System.IDisposable
        {
            private ParametersProvider<T> mProvider;

            /// <summary>
            /// Initializes a new <see cref="Accessor"/> instance.
            /// </summary>
            public Accessor( ParametersProvider<T> provider )
            {
                mProvider = provider;
                // The lock is taken here and held until Dispose, so an Accessor belongs in a using
                // block. Reading Lock and dropping the result leaves the monitor held. Monitor is
                // reentrant, so one thread may nest Accessors.
                Monitor.Enter( mProvider.mLockValue );
            }

            /// <summary>
            /// Object finalizer.
            /// </summary>
            ~Accessor()
            {
                // Passes false, so the monitor is never released from here. The finalizer thread
                // does not own the lock and could not exit it.
                Dispose( false );
            }

            /// <summary>
            /// Provides access to the update and/or read parameters
            /// properties.
            /// </summary>
            /// <value>The accessor value.</value>
            public T Parameters { get { return mProvider.mParameters; } }

            #region IDisposable implementation
            /// <summary>
            /// Cleans up managed and unmanaged resources if needed.
            /// </summary>
            public void Dispose()
            {
                Dispose( true );
                System.GC.SuppressFinalize( this );
            }

            /// <summary>
            /// Cleans up managed and unmanaged resources if needed.
            /// </summary>
            /// <param name="cleanManaged">If true, then managed and unmanaged resources
            /// will be cleaned. Otherwise, it will only clean the unmanaged
            /// resources.</param>
            protected virtual void Dispose( bool cleanManaged )
            {
                if ( cleanManaged )
                {
                    // Must run on the thread that created this Accessor. Monitor.Exit from any
                    // other thread, or once the lock is no longer held, throws
                    // SynchronizationLockException.
                    Monitor.Exit( mProvider.mLockValue );
                }
            }
            #endregion IDisposable implementation
        }
        #endregion Accessor

        #region Private members
        /// <summary>
        /// Shared by reference: Accessor.Parameters returns this same instance, so changes made
        /// through one accessor are seen by later ones.
        /// </summary>
        T mParameters;
        object mLockValue;
        #endregion Private members

        /// <summary>
        /// This property is used to access to a read, or read and write, access
        /// to the parameters.<para/>
        /// It locks the parameters access as long as the Accessor is in its
        /// usage scope.
        /// </summary>
        public Accessor Lock { get { return new Accessor( this ); } }
    }
}
