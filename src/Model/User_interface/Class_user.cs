namespace GenericNet.Model.User_interface
{
    public class Class_user
    {
        // 0 unlogged, 1 Customer, 2 Factory, 3 manager (no confirmation popups)
        public enum Level
        {
            /// <summary>
            /// Values are stored as plain ints and compared with &gt;= against level_operation, so
            /// their order is meaningful.
            /// </summary>
            LEVEL_0 = 0,
            LEVEL_1 = 1,
            LEVEL_2 = 2,
            LEVEL_3 = 3
        }
    }
}
