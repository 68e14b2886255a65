/*
 * Finds or creates the local SQLite cache file in an AppData folder under the application
 * directory, creating a fixed set of tables when that file does not yet exist. CheckDataBase joins
 * the folder from GetCacheDBPath with the fixed database name and hands the full path to
 * InitializeDatabase only when no file is there. InitializeDatabase repeats that check while
 * holding the static dbLock, then opens a connection, which creates the file, and runs one CREATE
 * TABLE per table in sequence. The lock object and the name constant are the only shared state.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace WiDataCache
{
    /// <summary>  
    /// 数据库辅助类  
    /// </summary>  
    class SqlAssistant
    {
        /// <summary>
        /// 用于保证数据库连接在同一时刻只会被一个线程进行访问
        /// </summary>
        private static object dbLock = new object();

        /// <summary>
        /// 数据库名称
        /// </summary>
        private static readonly string dbName = "wilearningcache.db";

        /// <summary>
        /// 获取本地数据库路径
        /// </summary>
        /// <returns></returns>
        private static string GetCacheDBPath()
        {
            // BaseDirectory ends with a separator, so this yields the application folder plus
            // "AppData\". Callers append the file name directly.
            string dbFilePath = AppDomain.CurrentDomain.BaseDirectory + "AppData\\";
            // The folder is created here because SQLite creates a missing database file but not a
            // missing directory, so opening a path inside an absent folder would fail.
            if (!Directory.Exists(dbFilePath))
            {
                Directory.CreateDirectory(dbFilePath);
            }
            // Only the folder is returned, ending in a backslash, so callers append a bare file
            // name.
            return dbFilePath;
        }

        /// <summary>
        /// 检查数据库是否存在，如不存在，则初始化创建
        /// </summary>
        private void CheckDataBase()
        {
            // For a BaseDirectory of C:\App\ this gives C:\App\AppData\wilearningcache.db.
            string dbFilePath = GetCacheDBPath() + dbName;
            // Only the file's existence is checked. An existing file is used as it is, and tables
            // are created only when the file is new.
            if (!File.Exists(dbFilePath))
            {
                // Another thread can create the file after the check above and before this call,
                // which is why InitializeDatabase tests again under the lock.
                InitializeDatabase(dbFilePath);
            }
        }

        /// <summary>
        /// 创建本地数据库
        /// </summary>
        /// <param name="dbFilePath"></param>
        private void InitializeDatabase(string dbFilePath)
        {
            // dbLock is static, so creation is serialised across all instances and with any other
            // code holding the same lock.
            lock (dbLock)
            {
                // A caller that waited on the lock while another thread built the database returns
                // here rather than re-running the CREATE statements, which would throw on the
                // tables that now exist.
                if (File.Exists(dbFilePath))
                    return;
                // Opening a connection to a missing path makes SQLite create the file, which is
                // how the new database comes into being.
                using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + dbFilePath))
                {
                    // Open is not inside a try, so a failure to create or open the file reaches
                    // the caller; the using block still disposes the connection.
                    sqliteConnection.Open();
                    // One command object is reused. Each CommandText is executed before the next
                    // is set, so the tables are created in this order. CREATE TABLE without IF NOT
                    // EXISTS throws if a table already exists.
                    SQLiteCommand command = new SQLiteCommand(sqliteConnection);
                    // 班级表
                    command.CommandText = @"CREATE TABLE class_list(
                        id INTEGER PRIMARY KEY,
                        schoolID varchar(255),
                        schoolName varchar(255),
                        gradeID varchar(255),
                        gradeName varchar(255),
                        classID varchar(255),
                        className varchar(255),
                        loginCount INTEGER,
                        updateTime varchar(255),
                        schoolYear varchar(255),
                        termId varchar(255),
                        termName varchar(255),
                        startDate varchar(255),
                        endDate varchar(255),
                        isNowTerm INTEGER);";
                    // If any statement throws, the file keeps only the tables created before it,
                    // and later checks find the file and skip creation. In SQLite the varchar
                    // lengths are not enforced, and id INTEGER PRIMARY KEY aliases the rowid, so
                    // an insert that omits id gets one assigned.
                    command.ExecuteNonQuery();
                    // 老师表
                    command.CommandText = @"CREATE TABLE teacher_list(
                        id INTEGER PRIMARY KEY,
                        teacherID varchar(255),
                        teacherName varchar(255),
                        classID varchar(255),
                        subjects varchar(1024),
                        password varchar(255));";
                    // subjects is the one wider column, at 1024, and holds a single string per
                    // teacher row rather than a linked table.
                    command.ExecuteNonQuery();
                    // 学生表
                    command.CommandText = @"CREATE TABLE student_list(
                        id INTEGER PRIMARY KEY,
                        studentID varchar(255),
                        studentName varchar(255),
                        studentNumber varchar(255),
                        classID varchar(255),
                        groupID varchar(255),
                        avatarUrl varchar(255),
                        avatarOldSize INTEGER);";
                    // classID and groupID are plain strings with no foreign keys, so matching them
                    // to class_list and group_list rows depends on the code that writes them.
                    command.ExecuteNonQuery();
                    // 课堂表
                    command.CommandText = @"CREATE TABLE group_list(
                        id INTEGER PRIMARY KEY,
                        groupID varchar(255),
                        classID varchar(255),
                        score INTEGER,
                        leaderID  varchar(255));";
                    // Scores are kept per group here and per quiz answer in quiz_list.
                    command.ExecuteNonQuery();
                    // 上课列表
                    command.CommandText = @"CREATE TABLE upload_list(id INTEGER PRIMARY KEY,filename varchar(255));";
                    // Each row carries only a file name, so the table can record names but nothing
                    // else about a file.
                    command.ExecuteNonQuery();
                    // 通过课堂练习题目表
                    command.CommandText = @"CREATE TABLE quiz_list(
                        id INTEGER PRIMARY KEY,
                        studentID varchar(255),
                        classID varchar(255),
                        subjectID varchar(255),
                        quiztitleID varchar(255),
                        fileID varchar(255),
                        correctAnswer varchar(255),
                        answer varchar(255),
                        date varchar(255),
                        quizType INTEGER,
                        score INTEGER, 
                        quizOrder INTEGER);";
                    // quiz_list holds one row per student answer, with studentID, answer and
                    // score. quiz_title_list below holds the question itself, with teacherID and
                    // flag, and the two share quiztitleID, classID, subjectID, fileID and
                    // quizOrder.
                    command.ExecuteNonQuery();
                    // 课堂练习题目表
                    command.CommandText = @"CREATE TABLE quiz_title_list(
                        id INTEGER PRIMARY KEY,
                        quiztitleID varchar(255),
                        classID varchar(255),
                        subjectID varchar(255),
                        teacherID varchar(255),
                        fileID varchar(255),
                        correctAnswer varchar(255),
                        date varchar(255),
                        quizType INTEGER,
                        flag INTEGER, 
                        quizOrder INTEGER);";
                    command.ExecuteNonQuery();
                    // 科目表
                    command.CommandText = @"CREATE TABLE subject_list(
                        id INTEGER PRIMARY KEY,
                        subjectID varchar(255),
                        subjectName varchar(255));";
                    // subject_list maps subjectID to a display name; the other tables store only
                    // subjectID.
                    command.ExecuteNonQuery();
                    // 资料表
                    command.CommandText = @"CREATE TABLE material_list(
                        id INTEGER PRIMARY KEY,
                        classID varchar(255),
                        subjectID varchar(255),
                        teacherID varchar(255),
                        bookCode varchar(255),
                        bookName varchar(255),
                        coverUrl varchar(255),
                        fileID varchar(255),
                        fileName varchar(255),
                        fileUrl varchar(255));";
                    command.ExecuteNonQuery();
                    // 作业任务表
                    command.CommandText = @"CREATE TABLE homework_list(
                        id INTEGER PRIMARY KEY,
                        title varchar(255),
                        classID varchar(255),
                        subjectID varchar(255),
                        teacherID varchar(255),
                        fileName varchar(255),
                        date varchar(255),
                        hwType INTEGER,
                        hwNewType INTEGER);";
                    // hwType and hwNewType are two separate integer columns on each homework row.
                    command.ExecuteNonQuery();
                    // 作业任务-学生成绩表
                    command.CommandText = @"CREATE TABLE homework_student_list(
                        id INTEGER PRIMARY KEY,
                        studentID varchar(255),
                        studentName varchar(255),
                        homeworkID varchar(255),
                        correctFileName varchar(255),
                        flag INTEGER);";
                    // Each row ties one student to one homework by the homeworkID string, with a
                    // correction file name and an integer flag.
                    command.ExecuteNonQuery();
                    //本地配置
                    command.CommandText = @"CREATE TABLE config_list(id INTEGER PRIMARY KEY,name varchar(255),value varchar(255));";
                    // config_list stores name/value pairs with no unique constraint on name, so
                    // the same name can be inserted more than once.
                    command.ExecuteNonQuery();
                    // The command is disposed only after every statement has succeeded; the
                    // connection is disposed by the using block either way.
                    command.Dispose();
                }
            }
        }
    }
}
