// SQL Server stand-in for tests/dev only -- NOT SQL Server. This file creates the PostgreSQL databases behind it,
// defines once in each the PostgreSQL helpers that make the T-SQL the code sends work (functions, operators,
// the sysobjects/syscolumns views), and runs db/schema.sql through the stand-in's own T-SQL rewriter.
using System.Security.Cryptography;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

/// <summary>One client session: its own PostgreSQL connection (and transaction, if one is open).</summary>
class Session : IDisposable
{
    public static readonly bool LogOn = Environment.GetEnvironmentVariable("SQLSTANDIN_LOG") == "1";
    public readonly NpgsqlConnection Pg;
    public NpgsqlTransaction Tx;
    public long RowCount;
    public volatile bool Cancelled;
    public volatile NpgsqlCommand Current;
    public void Cancel() { Cancelled = true; try { Current?.Cancel(); } catch { } }

    public Session(string db, bool ensure = true)
    {
        db = db.ToLowerInvariant();
        if (ensure) Databases.Ensure(db, false);
        Pg = new NpgsqlConnection(Databases.ConnString(db));
        Pg.Open();
    }
    public void Begin() { Tx ??= Pg.BeginTransaction(); }
    public void Commit() { Tx?.Commit(); Tx = null; }
    public void Rollback() { Tx?.Rollback(); Tx = null; }
    public void Reset() { try { Rollback(); } catch { Tx = null; } }
    public void Dispose() { Reset(); Pg.Dispose(); }
}

static class Databases
{
    static readonly object Lock = new();
    static readonly HashSet<string> Ready = new();

    static string BaseConn => Environment.GetEnvironmentVariable("SQLSTANDIN_PG") is { Length: > 0 } s ? s
        : "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
    public static string ConnString(string db) => new NpgsqlConnectionStringBuilder(BaseConn) { Database = db }.ToString();

    public static string SchemaPath()
    {
        var env = Environment.GetEnvironmentVariable("SQLSTANDIN_SCHEMA");
        if (!string.IsNullOrEmpty(env)) return env;
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                var p = Path.Combine(d.FullName, "db", "schema.sql");
                if (File.Exists(p)) return p;
            }
        return null;
    }

    /// <summary>Creates the database (setup SQL + schema.sql) unless it exists and was made from the same
    /// setup and schema text; when schema.sql has changed the database is dropped and made afresh.</summary>
    public static void Ensure(string db, bool reset)
    {
        db = db.ToLowerInvariant();
        lock (Lock)
        {
            if (Ready.Contains(db) && !reset) return;
            string schemaPath = SchemaPath();
            string schema = schemaPath != null ? File.ReadAllText(schemaPath) : "";
            if (schemaPath == null) Console.Error.WriteLine("stand-in: db/schema.sql not found (set SQLSTANDIN_SCHEMA)");
            string stamp = "standin:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(SetupSql + "\n" + schema)));
            using (var admin = new NpgsqlConnection(ConnString("postgres")))
            {
                admin.Open();
                var cmd = new NpgsqlCommand("SELECT coalesce(shobj_description(oid, 'pg_database'), '') FROM pg_database WHERE datname = @n", admin);
                cmd.Parameters.AddWithValue("n", db);
                var cur = cmd.ExecuteScalar() as string;
                if (cur != null && cur == stamp && !reset) { Ready.Add(db); return; }
                if (cur != null)
                {
                    Console.WriteLine($"stand-in: recreating database {db} ({(reset ? "reset requested" : "setup/schema changed")})");
                    new NpgsqlCommand($"DROP DATABASE \"{db}\" WITH (FORCE)", admin).ExecuteNonQuery();
                }
                new NpgsqlCommand($"CREATE DATABASE \"{db}\" ENCODING 'UTF8' TEMPLATE template0", admin).ExecuteNonQuery();
            }
            using (var s = new Session(db, ensure: false))
            {
                new NpgsqlCommand(SetupSql, s.Pg).ExecuteNonQuery();
                s.Pg.ReloadTypes(); // citext was created after this data source loaded its types
                int errors = 0;
                foreach (var batch in System.Text.RegularExpressions.Regex.Split(schema, @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    var w = new TokenWriter { Log = true };
                    var ex = new Executor(s, w, false, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
                    ex.RunBatch(batch);
                    errors += ex.Errors;
                }
                new NpgsqlCommand($"COMMENT ON DATABASE \"{db}\" IS '{stamp}'", s.Pg).ExecuteNonQuery();
                Console.WriteLine($"stand-in: created database {db} from {schemaPath ?? "(no schema)"}, {errors} failed statement(s)");
            }
            Ready.Add(db);
        }
    }

    /// <summary>PostgreSQL-side definitions run once in every database of the stand-in.</summary>
    public const string SetupSql = """
        CREATE EXTENSION IF NOT EXISTS citext;
        SET search_path = public;
        -- T-SQL bit columns are boolean here; let integers be assigned to them and compared with them.
        UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;
        CREATE FUNCTION tsql_bi_eq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1::int = $2';
        CREATE FUNCTION tsql_bi_ne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1::int <> $2';
        CREATE FUNCTION tsql_ib_eq(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = $2::int';
        CREATE FUNCTION tsql_ib_ne(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> $2::int';
        CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tsql_bi_eq);
        CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tsql_bi_ne);
        CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = tsql_ib_eq);
        CREATE OPERATOR <> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = tsql_ib_ne);
        -- SQL Server compares a string column with a number by converting the string to the number.
        CREATE FUNCTION tsql_num(citext) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$
          SELECT CASE WHEN $1 ~ '^\s*[-+]?(\d+\.?\d*|\.\d+)\s*$' THEN trim($1::text)::numeric END $$;
        DO $$ DECLARE o text; t text; BEGIN
          FOREACH t IN ARRAY ARRAY['integer', 'bigint', 'numeric'] LOOP
            FOREACH o IN ARRAY ARRAY['=', '<>', '<', '>', '<=', '>='] LOOP
              EXECUTE format('CREATE FUNCTION "tsql_sn%s"(citext, %s) RETURNS boolean LANGUAGE sql IMMUTABLE AS ''SELECT tsql_num($1) %s $2''', o || t, t, o);
              EXECUTE format('CREATE FUNCTION "tsql_ns%s"(%s, citext) RETURNS boolean LANGUAGE sql IMMUTABLE AS ''SELECT $1 %s tsql_num($2)''', o || t, t, o);
              EXECUTE format('CREATE OPERATOR %s (LEFTARG = citext, RIGHTARG = %s, FUNCTION = "tsql_sn%s")', o, t, o || t);
              EXECUTE format('CREATE OPERATOR %s (LEFTARG = %s, RIGHTARG = citext, FUNCTION = "tsql_ns%s")', o, t, o || t);
            END LOOP;
          END LOOP; END $$;
        -- string concatenation with +, and datetime +/- days
        CREATE FUNCTION tsql_concat(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1 || $2';
        CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = tsql_concat);
        CREATE FUNCTION tsql_tsadd(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 + $2 * interval ''1 day''';
        CREATE FUNCTION tsql_tssub(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 - $2 * interval ''1 day''';
        CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = tsql_tsadd);
        CREATE OPERATOR - (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = tsql_tssub);
        -- functions (datediff/dateadd/datepart/datename get their unit as a canonical string from the rewriter)
        CREATE FUNCTION getdate() RETURNS timestamp LANGUAGE sql VOLATILE AS 'SELECT clock_timestamp()::timestamp(3)';
        CREATE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql VOLATILE AS 'SELECT (clock_timestamp() AT TIME ZONE ''UTC'')::timestamp(3)';
        CREATE FUNCTION sysdatetime() RETURNS timestamp LANGUAGE sql VOLATILE AS 'SELECT clock_timestamp()::timestamp';
        CREATE FUNCTION newid() RETURNS uuid LANGUAGE sql VOLATILE AS 'SELECT gen_random_uuid()';
        CREATE FUNCTION rand() RETURNS double precision LANGUAGE sql VOLATILE AS 'SELECT random()';
        CREATE FUNCTION datediff(u text, a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
          SELECT (CASE u
            WHEN 'year' THEN extract(year FROM b) - extract(year FROM a)
            WHEN 'quarter' THEN (extract(year FROM b) * 4 + extract(quarter FROM b)) - (extract(year FROM a) * 4 + extract(quarter FROM a))
            WHEN 'month' THEN (extract(year FROM b) * 12 + extract(month FROM b)) - (extract(year FROM a) * 12 + extract(month FROM a))
            WHEN 'week' THEN floor((b::date - date '1900-01-07') / 7.0) - floor((a::date - date '1900-01-07') / 7.0)
            WHEN 'hour' THEN floor(extract(epoch FROM date_trunc('hour', b)) / 3600) - floor(extract(epoch FROM date_trunc('hour', a)) / 3600)
            WHEN 'minute' THEN floor(extract(epoch FROM date_trunc('minute', b)) / 60) - floor(extract(epoch FROM date_trunc('minute', a)) / 60)
            WHEN 'second' THEN floor(extract(epoch FROM date_trunc('second', b))) - floor(extract(epoch FROM date_trunc('second', a)))
            WHEN 'millisecond' THEN floor(extract(epoch FROM b) * 1000) - floor(extract(epoch FROM a) * 1000)
            ELSE b::date - a::date END)::integer $$;
        -- SQL Server turns a string into a datetime where a datetime is expected
        CREATE FUNCTION datediff(u text, a text, b text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT datediff(u, a::timestamp, b::timestamp)';
        CREATE FUNCTION datediff(u text, a text, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT datediff(u, a::timestamp, b)';
        CREATE FUNCTION datediff(u text, a timestamp, b text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT datediff(u, a, b::timestamp)';
        CREATE FUNCTION dateadd(u text, n double precision, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
          SELECT CASE u
            WHEN 'year' THEN d + make_interval(years => trunc(n)::int)
            WHEN 'quarter' THEN d + make_interval(months => 3 * trunc(n)::int)
            WHEN 'month' THEN d + make_interval(months => trunc(n)::int)
            WHEN 'week' THEN d + trunc(n) * interval '7 days'
            WHEN 'hour' THEN d + trunc(n) * interval '1 hour'
            WHEN 'minute' THEN d + trunc(n) * interval '1 minute'
            WHEN 'second' THEN d + trunc(n) * interval '1 second'
            WHEN 'millisecond' THEN d + trunc(n) * interval '1 millisecond'
            ELSE d + trunc(n) * interval '1 day' END $$;
        CREATE FUNCTION datepart(u text, d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
          SELECT CASE u
            WHEN 'weekday' THEN extract(dow FROM d)::int + 1
            WHEN 'dayofyear' THEN extract(doy FROM d)::int
            WHEN 'week' THEN ((extract(doy FROM d)::int + extract(dow FROM date_trunc('year', d))::int - 1) / 7) + 1
            WHEN 'millisecond' THEN (floor(extract(milliseconds FROM d))::int % 1000)
            ELSE floor(date_part(u, d))::int END $$;
        CREATE FUNCTION datename(u text, d timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$
          SELECT CASE u WHEN 'month' THEN trim(to_char(d, 'Month')) WHEN 'weekday' THEN trim(to_char(d, 'Day')) ELSE datepart(u, d)::text END $$;
        CREATE FUNCTION year(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM $1)::int';
        CREATE FUNCTION month(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM $1)::int';
        CREATE FUNCTION day(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM $1)::int';
        CREATE FUNCTION year(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT year($1::timestamp)';
        CREATE FUNCTION month(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT month($1::timestamp)';
        CREATE FUNCTION day(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT day($1::timestamp)';
        CREATE FUNCTION tsql_isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';
        CREATE FUNCTION tsql_isnull(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2::boolean)';
        CREATE FUNCTION iif(boolean, anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 THEN $2 ELSE $3 END';
        CREATE FUNCTION len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1))';
        CREATE FUNCTION datalength(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT octet_length($1)';
        CREATE FUNCTION datalength(bytea) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT octet_length($1)';
        CREATE FUNCTION charindex(text, text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT position(lower($1) IN lower($2))';
        CREATE FUNCTION charindex(text, text, integer) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
          SELECT CASE WHEN p = 0 THEN 0 ELSE p + greatest($3, 1) - 1 END FROM (SELECT position(lower($1) IN lower(substr($2, greatest($3, 1)))) AS p) x $$;
        CREATE FUNCTION ltrim(numeric) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1::text';
        CREATE FUNCTION rtrim(numeric) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1::text';
        CREATE FUNCTION space(integer) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat('' '', $1)';
        CREATE FUNCTION replicate(text, integer) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat($1, $2)';
        CREATE FUNCTION stuff(text, integer, integer, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT overlay($1 PLACING $4 FROM $2 FOR $3)';
        CREATE FUNCTION round(double precision, integer) RETURNS double precision LANGUAGE sql IMMUTABLE AS 'SELECT round($1::numeric, $2)::double precision';
        CREATE FUNCTION isnumeric(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
          SELECT CASE WHEN $1 ~ '^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?\s*$' THEN 1 ELSE 0 END $$;
        CREATE FUNCTION isdate(text) RETURNS integer LANGUAGE plpgsql IMMUTABLE AS $$
          BEGIN PERFORM $1::timestamp; RETURN 1; EXCEPTION WHEN others THEN RETURN 0; END $$;
        CREATE FUNCTION scope_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$
          BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END $$;
        CREATE FUNCTION db_name() RETURNS text LANGUAGE sql STABLE AS 'SELECT current_database()::text';
        -- catalog look-alikes for the existence checks the code sends
        CREATE FUNCTION tsql_objname(text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
          SELECT lower(regexp_replace(regexp_replace($1, '[\[\]"]', '', 'g'), '^.*\.', '')) $$;
        CREATE FUNCTION object_id(text) RETURNS integer LANGUAGE sql STABLE AS $$
          SELECT c.oid::int FROM pg_class c WHERE c.relname = tsql_objname($1)
            AND (c.relnamespace = 'public'::regnamespace OR c.relnamespace = pg_my_temp_schema()) LIMIT 1 $$;
        CREATE FUNCTION object_id(text, text) RETURNS integer LANGUAGE sql STABLE AS 'SELECT object_id($1)';
        CREATE FUNCTION objectproperty(integer, text) RETURNS integer LANGUAGE sql STABLE AS $$
          SELECT CASE lower($2) WHEN 'isusertable' THEN (CASE WHEN c.relkind IN ('r', 'p') THEN 1 ELSE 0 END)
            WHEN 'isview' THEN (CASE WHEN c.relkind = 'v' THEN 1 ELSE 0 END)
            WHEN 'istable' THEN (CASE WHEN c.relkind IN ('r', 'p') THEN 1 ELSE 0 END) END
          FROM pg_class c WHERE c.oid = $1::oid $$;
        CREATE FUNCTION col_length(text, text) RETURNS integer LANGUAGE sql STABLE AS $$
          SELECT CASE WHEN a.attlen > 0 THEN a.attlen::int WHEN a.atttypmod > 4 THEN a.atttypmod - 4 ELSE -1 END
          FROM pg_attribute a WHERE a.attrelid = object_id($1)::oid AND a.attname = lower($2) AND NOT a.attisdropped $$;
        CREATE VIEW sysobjects AS
          SELECT c.oid::int AS id, c.relname::citext AS name,
            (CASE c.relkind WHEN 'v' THEN 'V' WHEN 'i' THEN 'K' ELSE 'U' END)::citext AS xtype,
            (CASE c.relkind WHEN 'v' THEN 'V' WHEN 'i' THEN 'K' ELSE 'U' END)::citext AS type,
            1 AS uid, 0 AS parent_obj, 0 AS status, localtimestamp AS crdate
          FROM pg_class c WHERE c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r', 'p', 'v');
        CREATE VIEW syscolumns AS
          SELECT a.attrelid::int AS id, a.attname::citext AS name, a.attnum::int AS colid, a.attnum::int AS colorder,
            a.atttypid::int AS xtype, a.atttypid::int AS xusertype,
            (CASE WHEN a.attlen > 0 THEN a.attlen::int WHEN a.atttypmod > 4 THEN a.atttypmod - 4 ELSE -1 END) AS length,
            (CASE WHEN a.attnotnull THEN 0 ELSE 1 END) AS isnullable
          FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid
          WHERE c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r', 'p', 'v') AND a.attnum > 0 AND NOT a.attisdropped;
        CREATE SCHEMA sys;
        CREATE VIEW sys.objects AS SELECT id AS object_id, name, xtype AS type, 1 AS schema_id FROM public.sysobjects;
        CREATE VIEW sys.tables AS SELECT id AS object_id, name, 1 AS schema_id FROM public.sysobjects WHERE xtype = 'U';
        CREATE VIEW sys.columns AS SELECT id AS object_id, name, colid AS column_id FROM public.syscolumns;
        """;
}
