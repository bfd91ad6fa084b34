/*
 * Moves configuration data between the terminal's variables, a decrypted reset description file
 * and ODBC-backed DataTables. Each Create*Table method either builds an empty in-memory table
 * while no terminal is connected, or, when connected, builds and caches an OdbcDataAdapter with
 * positional insert, update and delete commands and fills a table through SabreConnection.
 * ReadAllFromTerminal and WriteAllToTerminal walk the same Group, VarGroup and Variable hierarchy
 * from m_sResetXMLFile, expanding instanced variable names; the first fetches each value and the
 * second writes an update-or-default value. The user checks read the xuNN01 and xuNN03 variables,
 * and ConfigureDSN registers a per-user PostgreSQL ODBC data source under HKEY_CURRENT_USER.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO.Ports;
using System.Text;
using System.Data.Odbc;
using System.Collections.Specialized;
using InsiteSecurity;

namespace Blade {
	public partial class TerminalDataManager {

		/// <summary>
		/// Reads Value from User section and puts it in the ConnTable based on ConnValue and PortNo
		/// </summary>
		private void AddConnValues( int nConnValue, int nPort )
			{
			// Each of the low 11 bits of nConnValue selects one assignment number, and one row is
			// added for each set bit, all with the same port. For example nConnValue = 5 (binary
			// 101) with nPort = 2 adds two rows, assignment 1 and assignment 3, both on port 2.
			// Bits above the 11th are ignored, and 0 adds no rows.
			string sComPortVal = "";
			// The 90PORTNO lookup text is fetched once and resolved against the port number here,
			// so every row added below carries the same port display text.
			string sAssignmentVal = GetAllValues( "90PORTNO" );
			sComPortVal = GetShDataDisplayValue( sAssignmentVal, nPort.ToString() );
			// The variable is reused to hold the 90ASSIGNMENTNO lookup text, which is resolved
			// once per set bit inside the loop.
			sAssignmentVal = GetAllValues( "90ASSIGNMENTNO" );

			DataRow row;
			// The mask starts at bit 0 and is shifted left on each pass, so on pass nBits it
			// equals 1 << (nBits - 1); bit 0 pairs with assignment 1 and bit 10 with assignment
			// 11.
			int nCurrBitMask = 0x01;
			for( int nBits = 1; nBits <= 11; nBits++ )
				{
				if( (nConnValue & nCurrBitMask) == nCurrBitMask )
					{
					row = this.m_ConnTable.NewRow();
					row[ CONNTABLE_COMPORTNO ] = nPort;
					row[ CONNTABLE_ASSNNO ] = nBits;
					row[ CONNTABLE_COMPORT ] = sComPortVal;
					row[ CONNTABLE_ASSN ] = GetShDataDisplayValue( sAssignmentVal, nBits.ToString() );
					this.m_ConnTable.Rows.Add( row );
					}
				nCurrBitMask = nCurrBitMask << 1;
				}
			}//AddConnValues

		/// <summary>
		/// While no terminal is connected, an empty four-column table is created once and then
		/// reused, and the adapter fields are left as they are. When connected, the table holds
		/// only fcaltest rows with scale = 1. Any exception from building the commands or filling
		/// the table propagates to the caller.
		/// </summary>
		private bool CreateCalTest1Table()
			{
			if( !TerminalConnected )
				{
				if( m_CalTest1Table == null )
					{
					m_CalTest1Table = new DataTable( CALTESTTABLE );
					// The offline schema mirrors the four columns bound by the commands built in
					// the connected branch.
					m_CalTest1Table.Columns.Add( "id", System.Type.GetType( "System.Int32" ) );
					m_CalTest1Table.Columns.Add( CALTESTTABLE_TESTLOAD, System.Type.GetType( "System.Double" ) );
					m_CalTest1Table.Columns.Add( CALTESTTABLE_TOLERANCE, System.Type.GetType( "System.Double" ) );
					m_CalTest1Table.Columns.Add( "scale", System.Type.GetType( "System.Int32" ) );
					}
				}
			else
				{
				// The three cached fields are checked together. If any one of them is null, all
				// three are rebuilt and reloaded from the database, and the old table object in
				// the field is replaced.
				if( (m_CalTest1TableAdapter == null) || (m_CalTest1TableDataSet == null) || (m_CalTest1Table == null) )
					{
					string sQuery = string.Format( QueryFormat, CALTESTTABLE );
					//Added for Scale filter management
					sQuery = sQuery + " Where scale = 1";
					m_CalTest1TableAdapter = new OdbcDataAdapter( sQuery, SabreConnection );
					// AddWithKey makes Fill copy the primary key into the DataTable schema when
					// the source defines one, so rows can be found by key.
					m_CalTest1TableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					m_CalTest1TableDataSet = new DataSet();

					// ODBC parameters are positional, so the order of the Parameters.Add calls
					// must match the order of the ? markers. The last argument of each call names
					// the DataTable column the value is read from.
					OdbcCommand insertCommand = new OdbcCommand( "INSERT INTO fcaltest (id, testload,tolerance,scale) VALUES (?, ?,?,?)", SabreConnection );
					insertCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					insertCommand.Parameters.Add( "@testload", OdbcType.Double, 15, CALTESTTABLE_TESTLOAD );
					insertCommand.Parameters.Add( "@tolerance", OdbcType.Double, 15, CALTESTTABLE_TOLERANCE );
					insertCommand.Parameters.Add( "@scale", OdbcType.Int, 9, "scale" );
					m_CalTest1TableAdapter.InsertCommand = insertCommand;

					OdbcCommand updateCommand = new OdbcCommand( "UPDATE fcaltest SET id = ?, testload = ?,tolerance = ?,"
						+ "scale = ? WHERE id = ?",
						SabreConnection );
					updateCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					updateCommand.Parameters.Add( "@testload", OdbcType.Double, 15, CALTESTTABLE_TESTLOAD );
					updateCommand.Parameters.Add( "@tolerance", OdbcType.Double, 15, CALTESTTABLE_TOLERANCE );
					updateCommand.Parameters.Add( "@scale", OdbcType.Int, 9, "scale" );
					// The fifth parameter fills the WHERE id = ? marker from the row's Original
					// version. A row whose id was edited in the table therefore still updates the
					// row that was loaded: changing id 7 to 9 sends SET id = 9 ... WHERE id = 7.
					OdbcParameter oldparam = updateCommand.Parameters.Add( "@oldid", OdbcType.Int, 9, "id" );
					oldparam.SourceVersion = DataRowVersion.Original;
					m_CalTest1TableAdapter.UpdateCommand = updateCommand;

					OdbcCommand deleteCommand = new OdbcCommand( "DELETE FROM fcaltest WHERE id = ?", SabreConnection );
					deleteCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					m_CalTest1TableAdapter.DeleteCommand = deleteCommand;

					// Fill runs the select against SabreConnection and places the result in the
					// first table of the new data set. The adapter opens and closes the connection
					// itself if the connection is closed.
					m_CalTest1TableAdapter.Fill( m_CalTest1TableDataSet );
					if( (m_CalTest1TableDataSet.Tables == null) && (m_CalTest1TableDataSet.Tables.Count != 1) )
						return false;

					// Only the first table of the filled data set is kept, and the adapter and
					// data set stay cached in fields alongside it.
					m_CalTest1Table = m_CalTest1TableDataSet.Tables[ 0 ];
					if( m_CalTest1Table == null )
						return false;
					}
				}
			return true;
			}//CreateCalTest1Table

		/// <summary>
		/// Builds the scale 2 counterpart of CreateCalTest1Table, with its own cached adapter, data
		/// set and table fields. The offline table has the same name and columns.
		/// </summary>
		private bool CreateCalTest2Table()
			{
			if( !TerminalConnected )
				{
				if( m_CalTest2Table == null )
					{
					m_CalTest2Table = new DataTable( CALTESTTABLE );
					m_CalTest2Table.Columns.Add( "id", System.Type.GetType( "System.Int32" ) );
					m_CalTest2Table.Columns.Add( CALTESTTABLE_TESTLOAD, System.Type.GetType( "System.Double" ) );
					m_CalTest2Table.Columns.Add( CALTESTTABLE_TOLERANCE, System.Type.GetType( "System.Double" ) );
					m_CalTest2Table.Columns.Add( "scale", System.Type.GetType( "System.Int32" ) );
					}
				}
			else
				{
				if( (m_CalTest2TableAdapter == null) || (m_CalTest2TableDataSet == null) || (m_CalTest2Table == null) )
					{
					string sQuery = string.Format( QueryFormat, CALTESTTABLE );
					//Added for Scale filter management
					sQuery = sQuery + " Where scale = 2";
					m_CalTest2TableAdapter = new OdbcDataAdapter( sQuery, SabreConnection );
					m_CalTest2TableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					m_CalTest2TableDataSet = new DataSet();

					OdbcCommand insertCommand = new OdbcCommand( "INSERT INTO fcaltest (id, testload,tolerance,scale) VALUES (?, ?,?,?)", SabreConnection );
					insertCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					insertCommand.Parameters.Add( "@testload", OdbcType.Double, 15, CALTESTTABLE_TESTLOAD );
					insertCommand.Parameters.Add( "@tolerance", OdbcType.Double, 15, CALTESTTABLE_TOLERANCE );
					insertCommand.Parameters.Add( "@scale", OdbcType.Int, 9, "scale" );
					m_CalTest2TableAdapter.InsertCommand = insertCommand;

					OdbcCommand updateCommand = new OdbcCommand( "UPDATE fcaltest SET id = ?, testload = ?,tolerance = ?,"
						+ "scale = ? WHERE id = ?", SabreConnection );
					updateCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					updateCommand.Parameters.Add( "@testload", OdbcType.Double, 15, CALTESTTABLE_TESTLOAD );
					updateCommand.Parameters.Add( "@tolerance", OdbcType.Double, 15, CALTESTTABLE_TOLERANCE );
					updateCommand.Parameters.Add( "@scale", OdbcType.Int, 9, "scale" );
					// As in the scale 1 adapter, the id in the WHERE clause comes from the row's
					// Original version.
					OdbcParameter oldparam = updateCommand.Parameters.Add( "@oldid", OdbcType.Int, 9, "id" );
					oldparam.SourceVersion = DataRowVersion.Original;
					m_CalTest2TableAdapter.UpdateCommand = updateCommand;

					OdbcCommand deleteCommand = new OdbcCommand( "DELETE FROM fcaltest WHERE id = ?", SabreConnection );
					deleteCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					m_CalTest2TableAdapter.DeleteCommand = deleteCommand;

					m_CalTest2TableAdapter.Fill( m_CalTest2TableDataSet );
					if( (m_CalTest2TableDataSet.Tables == null) && (m_CalTest2TableDataSet.Tables.Count != 1) )
						return false;

					m_CalTest2Table = m_CalTest2TableDataSet.Tables[ 0 ];
					if( m_CalTest2Table == null )
						return false;
					}
				}
			return true;
			}//CreateCalTest2Table


		/// <summary>
		/// Follows the same lazy build pattern as the calibration tables, for table a1 and without
		/// a scale filter. The column behind A1TABLE_SHORTID is bound to the database column
		/// customerid, and the three text columns are sent as char parameters with sizes 30, 50 and
		/// 12.
		/// </summary>
		private bool CreateA1Table()
			{
			if( !TerminalConnected )
				{
				if( m_A1Table == null )
					{
					// The offline table is named "A1Table" rather than after the database table.
					// All three non-id columns, including total, are strings.
					m_A1Table = new DataTable( "A1Table" );
					m_A1Table.Columns.Add( "id", System.Type.GetType( "System.Int32" ) );
					m_A1Table.Columns.Add( A1TABLE_SHORTID, System.Type.GetType( "System.String" ) );
					m_A1Table.Columns.Add( "description1", System.Type.GetType( "System.String" ) );
					m_A1Table.Columns.Add( "total", System.Type.GetType( "System.String" ) );
					}
				}
			else
				{
				if( (m_A1TableAdapter == null) || (m_A1TableDataSet == null) || (m_A1Table == null) )
					{
					string sQuery = string.Format( QueryFormat, A1TABLE );
					m_A1TableAdapter = new OdbcDataAdapter( sQuery, SabreConnection );
					m_A1TableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					m_A1TableDataSet = new DataSet();

					OdbcCommand insertCommand = new OdbcCommand( "INSERT INTO a1 (id, customerid,description1,total) VALUES (?, ?,?,?)", SabreConnection );
					insertCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					insertCommand.Parameters.Add( "@customerID", OdbcType.Char, 30, A1TABLE_SHORTID );
					insertCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					insertCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					m_A1TableAdapter.InsertCommand = insertCommand;

					OdbcCommand updateCommand = new OdbcCommand( "UPDATE a1 SET id = ?, customerid = ?,description1 = ?,"
						+ "total = ? WHERE id = ?", SabreConnection );
					updateCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					updateCommand.Parameters.Add( "@customerID", OdbcType.Char, 30, A1TABLE_SHORTID );
					updateCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					updateCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					// The WHERE id is taken from the Original row version, so a changed id still
					// finds the loaded row.
					OdbcParameter oldparam = updateCommand.Parameters.Add( "@oldid", OdbcType.Int, 9, "id" );
					oldparam.SourceVersion = DataRowVersion.Original;
					m_A1TableAdapter.UpdateCommand = updateCommand;

					OdbcCommand deleteCommand = new OdbcCommand( "DELETE FROM a1 WHERE id = ?", SabreConnection );
					deleteCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					m_A1TableAdapter.DeleteCommand = deleteCommand;

					m_A1TableAdapter.Fill( m_A1TableDataSet );
					if( (m_A1TableDataSet.Tables == null) && (m_A1TableDataSet.Tables.Count != 1) )
						return false;

					m_A1Table = m_A1TableDataSet.Tables[ 0 ];
					if( m_A1Table == null )
						return false;
					}
				}
			return true;
			}//CreateA1Table

		/// <summary>
		/// Works like CreateA1Table but for table a2, with the column behind A2TABLE_SHORTID bound
		/// to destinationID.
		/// </summary>
		private bool CreateA2Table()
			{
			if( !TerminalConnected )
				{
				if( m_A2Table == null )
					{
					m_A2Table = new DataTable( "A2Table" );
					m_A2Table.Columns.Add( "id", System.Type.GetType( "System.Int32" ) );
					m_A2Table.Columns.Add( A2TABLE_SHORTID, System.Type.GetType( "System.String" ) );
					m_A2Table.Columns.Add( "description1", System.Type.GetType( "System.String" ) );
					m_A2Table.Columns.Add( "total", System.Type.GetType( "System.String" ) );
					}
				}
			else
				{
				if( (m_A2TableAdapter == null) || (m_A2TableDataSet == null) || (m_A2Table == null) )
					{
					string sQuery = string.Format( QueryFormat, A2TABLE );
					m_A2TableAdapter = new OdbcDataAdapter( sQuery, SabreConnection );
					m_A2TableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					m_A2TableDataSet = new DataSet();

					OdbcCommand insertCommand = new OdbcCommand( "INSERT INTO a2 (id, destinationID,description1,total) VALUES (?, ?,?,?)", SabreConnection );
					insertCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					insertCommand.Parameters.Add( "@destinationID", OdbcType.Char, 30, A2TABLE_SHORTID );
					insertCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					insertCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					m_A2TableAdapter.InsertCommand = insertCommand;

					OdbcCommand updateCommand = new OdbcCommand( "UPDATE a2 SET id = ?, destinationID = ?,description1 = ?,"
						+ "total = ? WHERE id = ?", SabreConnection );
					updateCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					updateCommand.Parameters.Add( "@destinationID", OdbcType.Char, 30, A2TABLE_SHORTID );
					updateCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					updateCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					OdbcParameter oldparam = updateCommand.Parameters.Add( "@oldid", OdbcType.Int, 9, "id" );
					oldparam.SourceVersion = DataRowVersion.Original;
					m_A2TableAdapter.UpdateCommand = updateCommand;

					OdbcCommand deleteCommand = new OdbcCommand( "DELETE FROM a2 WHERE id = ?", SabreConnection );
					deleteCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					m_A2TableAdapter.DeleteCommand = deleteCommand;

					m_A2TableAdapter.Fill( m_A2TableDataSet );
					if( (m_A2TableDataSet.Tables == null) && (m_A2TableDataSet.Tables.Count != 1) )
						return false;

					m_A2Table = m_A2TableDataSet.Tables[ 0 ];
					if( m_A2Table == null )
						return false;
					}
				}
			return true;
			}//CreateA2Table

		/// <summary>
		/// Works like CreateA1Table but for table a3, with the column behind A3TABLE_SHORTID bound
		/// to productID.
		/// </summary>
		private bool CreateA3Table()
			{
			if( !TerminalConnected )
				{
				if( m_A3Table == null )
					{
					m_A3Table = new DataTable( "A3Table" );
					m_A3Table.Columns.Add( "id", System.Type.GetType( "System.Int32" ) );
					m_A3Table.Columns.Add( A3TABLE_SHORTID, System.Type.GetType( "System.String" ) );
					m_A3Table.Columns.Add( "description1", System.Type.GetType( "System.String" ) );
					m_A3Table.Columns.Add( "total", System.Type.GetType( "System.String" ) );
					}
				}
			else
				{
				if( (m_A3TableAdapter == null) || (m_A3TableDataSet == null) || (m_A3Table == null) )
					{
					string sQuery = string.Format( QueryFormat, A3TABLE );
					m_A3TableAdapter = new OdbcDataAdapter( sQuery, SabreConnection );
					m_A3TableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					m_A3TableDataSet = new DataSet();

					OdbcCommand insertCommand = new OdbcCommand( "INSERT INTO a3 (id, productID,description1,total) VALUES (?, ?,?,?)", SabreConnection );
					insertCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					insertCommand.Parameters.Add( "@productID", OdbcType.Char, 30, A3TABLE_SHORTID );
					insertCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					insertCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					m_A3TableAdapter.InsertCommand = insertCommand;

					OdbcCommand updateCommand = new OdbcCommand( "UPDATE a3 SET id = ?, productID = ?,description1 = ?,"
						+ "total = ? WHERE id = ?", SabreConnection );
					updateCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					updateCommand.Parameters.Add( "@productID", OdbcType.Char, 30, A3TABLE_SHORTID );
					updateCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					updateCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					OdbcParameter oldparam = updateCommand.Parameters.Add( "@oldid", OdbcType.Int, 9, "id" );
					oldparam.SourceVersion = DataRowVersion.Original;
					m_A3TableAdapter.UpdateCommand = updateCommand;

					OdbcCommand deleteCommand = new OdbcCommand( "DELETE FROM a3 WHERE id = ?", SabreConnection );
					deleteCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					m_A3TableAdapter.DeleteCommand = deleteCommand;

					m_A3TableAdapter.Fill( m_A3TableDataSet );
					if( (m_A3TableDataSet.Tables == null) && (m_A3TableDataSet.Tables.Count != 1) )
						return false;

					m_A3Table = m_A3TableDataSet.Tables[ 0 ];
					if( m_A3Table == null )
						return false;
					}
				}
			return true;
			}//CreateA3Table

		/// <summary>
		/// Works like CreateA1Table but for table a4, with the column behind A4TABLE_SHORTID bound
		/// to subjectID.
		/// </summary>
		private bool CreateA4Table()
			{
			if( !TerminalConnected )
				{
				if( m_A4Table == null )
					{
					m_A4Table = new DataTable( "A4Table" );
					m_A4Table.Columns.Add( "id", System.Type.GetType( "System.Int32" ) );
					m_A4Table.Columns.Add( A4TABLE_SHORTID, System.Type.GetType( "System.String" ) );
					m_A4Table.Columns.Add( "description1", System.Type.GetType( "System.String" ) );
					m_A4Table.Columns.Add( "total", System.Type.GetType( "System.String" ) );
					}
				}
			else
				{
				if( (m_A4TableAdapter == null) || (m_A4TableDataSet == null) || (m_A4Table == null) )
					{
					string sQuery = string.Format( QueryFormat, A4TABLE );
					m_A4TableAdapter = new OdbcDataAdapter( sQuery, SabreConnection );
					m_A4TableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					m_A4TableDataSet = new DataSet();

					OdbcCommand insertCommand = new OdbcCommand( "INSERT INTO a4 (id, subjectID,description1,total) VALUES (?, ?,?,?)", SabreConnection );
					insertCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					insertCommand.Parameters.Add( "@subjectID", OdbcType.Char, 30, A4TABLE_SHORTID );
					insertCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					insertCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					m_A4TableAdapter.InsertCommand = insertCommand;

					OdbcCommand updateCommand = new OdbcCommand( "UPDATE a4 SET id = ?, subjectID = ?,description1 = ?,"
						+ "total = ? WHERE id = ?", SabreConnection );
					updateCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					updateCommand.Parameters.Add( "@subjectID", OdbcType.Char, 30, A4TABLE_SHORTID );
					updateCommand.Parameters.Add( "@description1", OdbcType.Char, 50, "description1" );
					updateCommand.Parameters.Add( "@total", OdbcType.Char, 12, "total" );
					OdbcParameter oldparam = updateCommand.Parameters.Add( "@oldid", OdbcType.Int, 9, "id" );
					oldparam.SourceVersion = DataRowVersion.Original;
					m_A4TableAdapter.UpdateCommand = updateCommand;

					OdbcCommand deleteCommand = new OdbcCommand( "DELETE FROM a4 WHERE id = ?", SabreConnection );
					deleteCommand.Parameters.Add( "@id", OdbcType.Int, 9, "id" );
					m_A4TableAdapter.DeleteCommand = deleteCommand;

					m_A4TableAdapter.Fill( m_A4TableDataSet );
					if( (m_A4TableDataSet.Tables == null) && (m_A4TableDataSet.Tables.Count != 1) )
						return false;

					m_A4Table = m_A4TableDataSet.Tables[ 0 ];
					if( m_A4Table == null )
						return false;
					}
				}
			return true;
			}//CreateA4Table

		/// <summary>
		/// Gets/ Sets the server name data member
		/// </summary>
		public string ServerName
			{
			// ConfigureDSN reads this value as the server written into the ODBC data source, so it
			// must be set before that call.
			get
				{
				return m_sServerName;
				}
			set
				{
				m_sServerName = value;
				}
			}//ServerName

		/// <summary>
		/// This sets the DSN name for the connection to the DB. This is done to connect to the given ip in PSQLODBC 
		/// driver provided by DB software
		/// </summary>
		private void ConfigureDSN() 
			{
			// Writes a user-level ODBC data source named Sabre310. Its own key receives the
			// database, user, server, port and driver path values, and the ODBC Data Sources list
			// receives an entry mapping Sabre310 to the PostgreSQL driver name. CreateSubKey opens
			// existing keys, so a repeat call overwrites the values in place. Any exception is
			// written to the console and not rethrown, so callers get no failure signal.
			try 
				{
				Microsoft.Win32.RegistryKey regCU = Microsoft.Win32.Registry.CurrentUser;
				if( regCU == null )
					return;
				// This name serves as both the key name under ODBC.INI and the entry name in the
				// ODBC Data Sources list, and the two must match for the entry to resolve.
				string sDsn = "Sabre310";
				string sDatabase = "Sabre";
				string sDescription = "";	
				string sDriver = "PostgreSQL";	
				string sUserName = "root";	
				string sServerName = ServerName;
				string sPassword = "<password>";	
				// 5432 is the default PostgreSQL port. It is stored under the value name held in
				// CONNTABLE_COMPORT.
				string sComPort = "5432";

				Microsoft.Win32.RegistryKey regKey = regCU.CreateSubKey( "SOFTWARE\\ODBC\\ODBC.INI\\" + sDsn );
				Microsoft.Win32.RegistryKey regDsn = regCU.CreateSubKey( "SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources" );

				// If either key cannot be opened, the method returns without writing any values.
				if( (regKey == null) || (regDsn == null) )
					return;

				regKey.SetValue( "Database", sDatabase );
				regKey.SetValue( "Description", sDescription );
				// The data source key holds the full path of psqlodbc.dll in the Windows system
				// directory, while the list entry below holds only the driver display name.
				regKey.SetValue( "Driver", System.Environment.SystemDirectory + "\\psqlodbc.dll" );
				regKey.SetValue( "UserName", sUserName );
				regKey.SetValue( "Servername", sServerName );
				regKey.SetValue( CONNTABLE_COMPORT, sComPort );
				regKey.SetValue( "Password", sPassword );
				regKey.Close();

				regDsn.SetValue( sDsn, sDriver );
				regDsn.Close();

				regCU.Close();
				}
			catch( System.Exception e ) 
				{
				Console.Write( "Configure DSN Failed" + e.Message );
				}
			}//ConfigureDSN

		/// <summary>
		/// This method gets the file from sabre310 reset file and downloads all the values into the Values
		/// data table
		/// </summary>
		public void ReadAllFromTerminal()
			{
			// ClearConfigDetails runs before the walk. Any later exception ends the walk early and
			// is only written to the console, so the caller is not told about a partial read.
			ClearConfigDetails();
			try
				{
				DataSet tempDS = new DataSet();
				// The reset file is decrypted into a DataSet expected to contain Group, VarGroup
				// and Variable tables linked by Group_Id and VarGroup_Id. A missing table yields
				// null here, and its first use throws into the catch below.
				InsiteSecurity.SecurityUtils.DecryptFile( tempDS, m_sResetXMLFile );

				DataTable tblGroup = tempDS.Tables[ "Group" ];
				DataTable tblVarGroup = tempDS.Tables[ "VarGroup" ];
				DataTable tblVariable = tempDS.Tables[ "Variable" ];

				int nRowCount = tblGroup.Rows.Count;
				string sGroupName;
				for( int nCount = 0; nCount < nRowCount; nCount++ )
					{
					sGroupName = tblGroup.Rows[nCount]["Name"].ToString();
					// Single quotes are doubled because DataTable.Select filters use quoted string
					// literals; a group named Scale's becomes Name = 'Scale''s'. If group names
					// are duplicated, the first match's Group_Id is used each time.
					string sExpression = "Name = '" + sGroupName.Replace( "'", "''" ) + "'";
					DataRow[] rowFound = tblGroup.Select( sExpression );
					if( (rowFound != null) && (rowFound.Length > 0) )
						{
						sExpression = "Group_Id = " + rowFound[0]["Group_Id"];
						rowFound = tblVarGroup.Select( sExpression );
						if( (rowFound != null) && (rowFound.Length > 0) )
							{
							string sInstCount;
							int nInstCount;
							string sVariable;
							string sInst;	//since for each instance name changes by appending instance number

							for( int nVarGroupCount = 0; nVarGroupCount < rowFound.Length; nVarGroupCount++ )
								{
								sInstCount = rowFound[ nVarGroupCount ][ "Instance" ].ToString();
								// An Instance of "NA" or "0" gives one unnumbered set of
								// variables. Any other text must parse as an integer, otherwise
								// Convert.ToInt32 throws and ends the walk; a negative count reads
								// nothing for that group.
								if( sInstCount == "NA" )
									nInstCount = 0;
								else
									nInstCount = Convert.ToInt32( sInstCount );
								sExpression = "VarGroup_Id = " + rowFound[nVarGroupCount]["VarGroup_Id"];
								DataRow[] rowVarFound = tblVariable.Select( sExpression );
								if( (rowVarFound != null) && (rowVarFound.Length > 0) )
									{
									string sVarName;
									for( int nVarCount = 0; nVarCount < rowVarFound.Length; nVarCount++ )
										{
										sVariable = rowVarFound[ nVarCount ][ "Variable_Text" ].ToString();
										// The return value of GetCurrentValue is not used here.
										if( nInstCount == 0 )
											GetCurrentValue( sVariable, true );
										else
											{
											// For instanced groups, the placeholder
											// m_sReplaceVariable in each variable name is replaced
											// by the two-digit instance number. With Instance "3",
											// each variable is read three times, with "01", "02"
											// and "03" substituted.
											for( int nCount2 = 1; nCount2 <= nInstCount; nCount2++ )
												{
												sInst = nCount2.ToString( "D2" );
												sVarName = sVariable.Replace( this.m_sReplaceVariable, sInst );
												GetCurrentValue( sVarName, true );
												}//for( int nCount2 = 1; nCount2 <= nInstCount; nCount2++ )
											}//if/else( nInstCount == 0 )
										}//for( int nVarCount = 0; nVarCount < rowVarFound.Length; nVarCount++ )
									}//if( rowVarFound.Length > 0 )
								}//for( int nVarGroupCount = 0; nVarGroupCount < rowFound.Length; nVarGroupCount++ )
							}//if( rowFound.Length > 0 )
						}//if( rowFound.Length > 0 )
					}//for( int nCount = 0; nCount < nRowCount; nCount++ )
				}
			catch( System.Exception e )
				{
				System.Console.WriteLine( "IND780 ReadAll" + e.Message );
				}
			}//ReadAllFromTerminal

		/// <summary>
		/// Does the same function as ReadAllFromTerminal, but for writing to terminal.
		/// </summary>
		public void WriteAllToTerminal( string sWriteFile )
			{
			// Nothing is written unless ReadFromDataXML accepts sWriteFile. The walk over groups,
			// variable groups and instances matches ReadAllFromTerminal, but each expanded name is
			// written with SetVariable using the value from GetUpdateOrDefaultValue.
			if( !ReadFromDataXML( sWriteFile ) )
				return;

			try
				{
				DataSet tempDS = new DataSet();
				InsiteSecurity.SecurityUtils.DecryptFile( tempDS, m_sResetXMLFile );
				DataTable tblGroup = tempDS.Tables[ "Group" ];
				DataTable tblVarGroup = tempDS.Tables[ "VarGroup" ];
				DataTable tblVariable = tempDS.Tables["Variable"];

				int nRowCount = tblGroup.Rows.Count;
				// m_bWriteAllInProgress is set for the length of the walk and cleared after the
				// try/catch, so it is reset whether the walk finishes or throws.
				m_bWriteAllInProgress = true;
				string sGroupName;
				for( int nCount = 0; nCount < nRowCount; nCount++ )
					{
					sGroupName = tblGroup.Rows[nCount]["Name"].ToString();
					string sExpression = "Name = '" + sGroupName.Replace( "'", "''" ) + "'";
					DataRow[] rowFound = tblGroup.Select( sExpression );
					if( (rowFound != null) && (rowFound.Length > 0) )
						{
						sExpression = "Group_Id = " + rowFound[0]["Group_Id"];
						rowFound = tblVarGroup.Select( sExpression );
						if( (rowFound != null) && (rowFound.Length > 0) )
							{
							string sInstCount;
							int nInstCount;
							string sVariable;
							string sInst;
							string sVarValue;

							for( int nVarGroupCount = 0; nVarGroupCount < rowFound.Length; nVarGroupCount++ )
								{
								sInstCount = rowFound[ nVarGroupCount ][ "Instance" ].ToString();
								if( sInstCount == "NA" )
									nInstCount = 0;
								else
									nInstCount = Convert.ToInt32( sInstCount );
								sExpression = "VarGroup_Id = " + rowFound[nVarGroupCount]["VarGroup_Id"];
								DataRow[] rowVarFound = tblVariable.Select( sExpression );
								if( (rowVarFound != null) && (rowVarFound.Length > 0) )
									{
									string sNewVarName;
									for( int nVarCount = 0;nVarCount < rowVarFound.Length;nVarCount++ )
										{
										sVariable = rowVarFound[ nVarCount ][ "Variable_Text" ].ToString();
										if( nInstCount == 0 )
											{
											// The value is looked up under the exact name being
											// written, so instanced names receive their own
											// per-instance values.
											sVarValue = GetUpdateOrDefaultValue( sVariable );
											SetVariable( sVariable, sVarValue );
											}//if( nInstCount == 0 )
										else
											{
											for( int nCount2 = 1; nCount2 <= nInstCount; nCount2++ )
												{
												sInst = nCount2.ToString( "D2" );
												sNewVarName = sVariable.Replace( this.m_sReplaceVariable, sInst );

												sVarValue = GetUpdateOrDefaultValue( sNewVarName );
												SetVariable( sNewVarName, sVarValue );
												}//for( int nCount2 = 1; nCount2 <= nInstCount; nCount2++ )
											}//else ( nInstCount == 0 )
										}//for( int nVarCount = 0; nVarCount < rowVarFound.Length; nVarCount++ )
									}//if( rowVarFound.Length > 0 )
								}//for( int nVarGroupCount = 0; nVarGroupCount < rowFound.Length; nVarGroupCount++ )
							}//if( rowFound.Length > 0 )
						}//if( rowFound.Length > 0 )
					}//for( int nCount = 0; nCount < nRowCount; nCount++ )
				}
			catch( System.Exception e )
				{
				System.Console.WriteLine( "IND780 ReadAll" + e.Message );
				// Besides going to the console, the failure message is passed to
				// productTalkHandler with code 4. All remaining variables are skipped.
				productTalkHandler( 4, e.Message );
				}
			m_bWriteAllInProgress = false;
			}//WriteAllToTerminal

		/// <summary>
		/// Writes GetDefaultValue(name, 0) to each named variable in collection order. Returns true
		/// for a null collection, an empty one, or any collection processed to the end; an
		/// exception from the calls propagates.
		/// </summary>
		public bool ClearValues( StringCollection VariableCollect )
			{
			if( VariableCollect == null )
				return true;
			string sValue;
			foreach( string sVariable in VariableCollect )
				{
				sValue = GetDefaultValue( sVariable, 0 );
				SetVariable( sVariable, sValue );
				}
			return true;
			}//ClearValues

		/// <summary>
		/// This function sets or gets the working dir
		/// </summary>
		public string WorkingDir
			{
			set
				{
				m_sWorkingDir = value;
				}
			get
				{
				return m_sWorkingDir;
				}
			}//WorkingDir

		/// <summary>
		/// Expects the collection in this order: enable flag, user name, password, password as read
		/// from the terminal, user level. An empty collection passes. Each rejection is reported
		/// through productTalkHandler with a message number and returns false, and the checks run
		/// in the order shown, so only the first failing rule is reported.
		/// </summary>
		private bool VerifyUserInfo( StringCollection strCol1 )
			{
			if( strCol1.Count < 1 )
				return true;

			string sEnable = strCol1[0];
			string sUserName = strCol1[1];
			string sPassword = strCol1[2];
			string sFromTerminal = strCol1[3];
			string sUserLevel = strCol1[4];

			// The enable flag must be integer text, or Convert.ToInt32 throws. With the flag at 1,
			// the user must be Admin (in any case) with level exactly "4", which matches what
			// GetSpecialValue reports for xu0101 to xu0103.
			int nEnable = System.Convert.ToInt32( sEnable );
			if( nEnable == 1 )
				{
				if( string.Compare( sUserName, "Admin", true ) != 0 )
					{
					productTalkHandler( 2, "1781" );//Username must be "Admin".
					return false;
					}
				if( string.Compare( sUserLevel, "4", true ) != 0 )
					{
					productTalkHandler( 2,"1800" );//User level must be 4 if enabled.
					return false;
					}
				}

			if( sUserName.Trim().Length < 1 )
				{
				productTalkHandler( 2,"1782" );//User Name cannot be blank
				return false;
				}

			// This comparison is case-sensitive, unlike the user name check above.
			if( string.Compare( sPassword, sFromTerminal, false ) != 0 )
				{
				productTalkHandler( 1,"1780" );//Password does not match.
				return false;
				}
			return true;
			}//VerifyUserInfo

		/// <summary>
		/// This is a internal function that provides the value for a variable which can be obtained with
		/// out querying the sabre310. These values do not have a GS number
		/// </summary>
		private bool GetSpecialValue( string sVar, ref string sVal )
			{
			// The name is upper-cased first, so xu0101 and XU0101 both match. For any other name
			// the method returns false and leaves sVal unchanged.
			switch( sVar.ToUpper() )
				{
				case "XU0101":
					{
					sVal = "Admin";
					return true;
					}
				case "XU0102":
					{
					sVal = "Admin";
					return true;
					}
				case "XU0103":
					{
					sVal = "4";
					return true;
					}
				}
			return false;
			}//GetSpecialValue

		public System.Data.DataTable GetDataTable( int nTableId, string sFileName )
			{
			return null;
			}//GetDataTable

		public string ProductName
			{
			get
				{
				return PRODUCT_NAME;
				}
			}//ProductName

		public bool LoginCompleted
			{
			get
				{
				return m_bLoginCompleted;
				}
			set
				{
				m_bLoginCompleted = value;
				}
			}//LoginCompleted

		public DataTable GetParamValueTable( DataRow dFormInfoRow)
			{
			return null;
			}//GetParamValueTable

		/// <summary>
		/// Gets and sets the product path data member which is the path from where the app was started
		/// </summary>
		public string ProductPath
			{
			set
				{
				m_sProductPath = value;
				}
			get
				{
				return m_sProductPath;
				}
			}//ProductPath

		/// <summary>
		/// This function gets the access rights for the given user name. Users and their access rights are saved
		/// in the terminal in Setup->Feature Configuration-> Security Setup
		/// </summary>
		public string GetAccessRights( string sUserName )
			{
			// Scans the user name variables xu0101 through xu1901 (19 slots) for the first that
			// matches sUserName ignoring case, then reads that slot's xuNN03 access number. For
			// example, a match in slot 3 reads xu0303, and a value of "2" sets m_byAccessLimit to
			// 2 and m_sAccessLevel to the display text for 2. With no match, the level is empty
			// and m_byAccessLimit keeps its previous value.
			string sUserNameVariable = "xu{0}01";
			string sAccessVariable = "xu{0}03";
			m_sAccessLevel = "";
			string sVariable;
			string sUserNameValue;
			string sAccessValue;
			string sAccessNumberValue;
			string sAccessDisplayValue;
			int nUserNameParam = 1;
			sVariable = string.Format( sUserNameVariable, nUserNameParam.ToString( "D2" ) );
			// The display lookup is fetched once, before the loop, from the variable of slot 01.
			// It translates the access number of whichever slot matches.
			sAccessDisplayValue = GetAllValues( sVariable );
			for( nUserNameParam = 1; nUserNameParam < 20; nUserNameParam++ )
				{
				sVariable = string.Format( sUserNameVariable, nUserNameParam.ToString( "D2" ) );
				sUserNameValue = GetCurrentValue( sVariable, true );
				if( string.Compare( sUserName, sUserNameValue, true ) == 0 )
					{
					//Users found will now extract its access rights from terminal and return it
					sAccessValue = string.Format( sAccessVariable, nUserNameParam.ToString( "D2" ) );
					sAccessNumberValue = GetCurrentValue( sAccessValue, true );
					if( sAccessNumberValue.Length > 0 )
						{
						// Convert.ToByte throws for non-numeric text or values above 255. An empty
						// access value leaves the limit unchanged but still resolves the display
						// text.
						m_byAccessLimit = System.Convert.ToByte( sAccessNumberValue );
						}
					m_sAccessLevel = GetShDataDisplayValue( sAccessDisplayValue, sAccessNumberValue );
					break;
					}
				}
			return (m_sAccessLevel);
			}//GetAccessRights

		/// <summary>
		/// Access level for the user when logged in. If there are no users, it goes to Admin
		/// </summary>
		public string AccessLevel
			{
			get
				{
				// Each read queries the terminal again through GetAccessRights with the logged-in
				// user name. While disconnected it returns an empty string without touching
				// m_sAccessLevel.
				if( TerminalConnected )
					{
					m_sAccessLevel = GetAccessRights( m_sUserName );
					return (m_sAccessLevel);
					}
				else
					return "";
				}
			}//AccessLevel

		/// <summary>
		/// Access limit for the user when logged in. If there are no users, it goes to Admin
		/// </summary>
		public byte AccessLimit
			{
			get
				{
				// The limit is refreshed as a side effect of GetAccessRights. If no slot matches
				// the user, the previously stored limit is returned; while disconnected the result
				// is 0.
				if( TerminalConnected )
					{
					m_sAccessLevel = GetAccessRights( m_sUserName );
					return (m_byAccessLimit);
					}
				else
					return 0;
				}
			}//AccessLimit

		/// <summary>
		/// Gets and sets the value of the data member
		/// </summary>
		public int PacSelected
			{
			get
				{
				return m_nPacSelected;
				}
			set
				{
				m_nPacSelected = value;
				}
			}//PacSelected

		/// <summary>
		/// This gets all templates for the instrument and inserts it into a data table. Used when dynamic designer is used.
		/// </summary>
		public System.Data.DataTable GetTemplateTable()
			{
			// Builds a one-column table with one row per template by reading pt0101 up to pt01NN,
			// where NN is m_nTemplateCount in two digits. A count of 3 reads pt0101, pt0102 and
			// pt0103, and a count of 0 gives an empty table.
			DataTable tblTemplates = new DataTable( "Templates" );
			string sPTBaseVariable = "pt01{0}";
			tblTemplates.Columns.Add( "TemplateData", System.Type.GetType( "System.String" ) );
			string sVariable;
			string sValue;
			DataRow dRow;
			for( int nTemplateCount = 1; nTemplateCount <= m_nTemplateCount; nTemplateCount++ )
				{
				dRow = tblTemplates.NewRow();
				sVariable = string.Format( sPTBaseVariable, nTemplateCount.ToString( "D2" ) );
				sValue = GetCurrentValue( sVariable, true );
				dRow[ "TemplateData" ] = sValue;
				tblTemplates.Rows.Add( dRow );
				}//for( int nTemplateCount = 1;...
			// AcceptChanges marks every row Unchanged, so the returned table reports no pending
			// additions.
			tblTemplates.AcceptChanges();
			return tblTemplates;
			}//GetTemplateTable

		/// <summary>
		/// returns the byte representation for the char argument pass in. 
		/// </summary>
		public static byte[] GetABytesFromChar( char ch )
			{
			// Returns the ASCII bytes of the character's decimal code written as text, not of the
			// character itself. 'A' has code 65, which gives the string "65" and the bytes 0x36,
			// 0x35.
			int ascii_code = ch;
			string sLetter = ascii_code.ToString();
			return System.Text.Encoding.ASCII.GetBytes( sLetter );
			}//GetABytesFromChar

		public bool IsEthernetConnection
			{
			set
				{
				m_bEthernetConnection = value;
				}
			get
				{
				return m_bEthernetConnection;
				}
			}//IsEthernetConnection
		}//class TerminalDataManager
	}//namespace Blade
