/*
 * Installs a set of scalar SQL functions into one company's database by sending each script, in a
 * fixed order, through objBLReg.GetExecute with that company id. Most scripts create a function
 * only when sys.objects has no scalar function of that name, so an existing definition is left as
 * it is. fGST_GetDateMonth is instead dropped and recreated on every call, and fGST_GetPOS is
 * overwritten by two later ALTER scripts, so the last body is the one that stays. A data update
 * that rewrites TIN 98 to 97 in vmCore_State runs between those two ALTERs. An exception stops the
 * remaining steps and leaves its message in the shared sError field and in the log file.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using System;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Every script is guarded by an existence check, so calling this again for the same
        /// iCompId does not fail on objects that already exist. fGST_GetDateMonth and fGST_GetPOS
        /// are rewritten on each call, and the TIN update then finds no rows left to change.
        /// </summary>
        public string FunctionsCreation(int iCompId)
        {
            try
            {
                // The CREATE FUNCTION text sits inside a string run by EXEC because SQL Server
                // requires CREATE FUNCTION to be the first statement in its batch, and this lets
                // it sit under an IF. Quotes inside that string are doubled, so '''' is an empty
                // string. The function upper-cases the unit, so 'box' is looked up as 'BOX' and a
                // match returns 'BOX-' followed by its description. If no row matches, it returns
                // an empty string rather than NULL.
                string sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                                IF  NOT EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetFUnits')
                                BEGIN
                                Set @SQLString = 'CREATE FUNCTION [dbo].[fGST_GetFUnits]
	                                (
		                                @sUnit VARCHAR(20)
	                                )
	                                RETURNS VARCHAR(60)
	                                AS
	                                BEGIN
		                                DECLARE @sUQC VARCHAR(60); 	 
		                                IF Exists(Select sName From mGST_FUnits Where sName = UPPER(@sUnit))  
			                                BEGIN
				                                SELECT @sUQC = sName + ''-'' + sDescription From mGST_FUnits Where sName = UPPER(@sUnit) 
			                                END
		                                ELSE  
			                                BEGIN  
				                                SELECT @sUQC = ''''
			                                END  
		                                RETURN @sUQC  
	                                END'
                                EXEC(@SQLString)
                                END";
                int iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // The date is formatted as a two-digit day, a three-letter month name and a
                // four-digit year, joined by hyphens. Day 5 becomes '05' through RIGHT('0' + '5',
                // 2), and 'March' is cut to 'Mar' by the VARCHAR(3) cast. DATENAME returns the
                // month name in the session language. The value from dbo.IntToDate is read with
                // style 103, which is day/month/year.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                                IF  NOT EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetDate')
                                BEGIN
                                Set @SQLString = 'CREATE FUNCTION [dbo].[fGST_GetDate]
	                                (
		                                 @iDate_ int
	                                )
	                                RETURNS VARCHAR(60)
	                                AS
	                                BEGIN
		                                RETURN RIGHT(''0'' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.IntToDate(@iDate_), 103))), 2) +''-'' + CAST(DATENAME(MONTH, CONVERT(datetime, dbo.IntToDate(@iDate_), 103)) AS VARCHAR(3)) + ''-'' + CAST(DATEPART(YEAR, CONVERT(datetime, dbo.IntToDate(@iDate_), 103)) AS VARCHAR(4))
	                                END'
                                EXEC(@SQLString)
                                END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // Dropping first means the NOT EXISTS check in the next script always passes, so
                // this function is rebuilt from the current text on every call. The other
                // functions are created only once.
                sSQl = @"IF EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetDateMonth')
								 BEGIN
								 DROP FUNCTION fGST_GetDateMonth;
								 END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // The format is the same as fGST_GetDate except that the month is a two-digit
                // number, so month 3 gives '03' and each result has the form dd-mm-yyyy.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                                IF  NOT EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetDateMonth')
                                BEGIN
                                Set @SQLString = 'CREATE FUNCTION [dbo].[fGST_GetDateMonth]
	                                (
		                                 @iDate_ int
	                                )
	                                RETURNS VARCHAR(60)
	                                AS
	                                BEGIN
		                                RETURN RIGHT(''0'' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.IntToDate(@iDate_), 103))), 2) +''-'' + RIGHT(''0'' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.IntToDate(@iDate_), 103))), 2) + ''-'' + CAST(DATEPART(YEAR, CONVERT(datetime, dbo.IntToDate(@iDate_), 103)) AS VARCHAR(4))
	                                END'
                                EXEC(@SQLString)
                                END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // Created before fGST_GetPOS, which calls it. A letter is upper-cased when the
                // character before it is not a letter, and lower-cased otherwise. For example 'NEW
                // DELHI-x' becomes 'New  Delhi-X', with the double space kept. The loop runs to
                // len(@Text), which ignores trailing spaces, so trailing spaces are dropped from
                // the result.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF  NOT EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_ProperCase')
                            BEGIN
                            Set @SQLString = 'CREATE FUNCTION [dbo].[fGST_ProperCase]
	                            (
	                                  @Text as varchar(8000)
                                )
	                            returns varchar(8000)
	                            as
                                begin
                                   declare @Reset bit;
                                   declare @Ret varchar(8000);
                                   declare @i int;
                                   declare @c char(1);

                                   select @Reset = 1, @i=1, @Ret = '''';

                                   while (@i <= len(@Text))
                                    select @c= substring(@Text,@i,1),
                                               @Ret = @Ret + case when @Reset=1 then UPPER(@c) else LOWER(@c) end,
                                               @Reset = case when @c like ''[a-zA-Z]'' then 0 else 1 end,
                                               @i = @i +1
                                   return @Ret
                                end'
                            EXEC(@SQLString)
                            END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // For a TIN found in vmCore_State, it returns the TIN, a hyphen and the state
                // name, proper-cased. TINs up to 9 get a leading zero, so TIN 7 with the name
                // 'NORTH REGION' gives '07-North Region'. A few TINs first have text in the name
                // replaced. A TIN with no row returns an empty string.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF  NOT EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetPOS')
                            BEGIN
                            Set @SQLString = 'CREATE FUNCTION [dbo].[fGST_GetPOS]
	                            (
	                                    @iState VARCHAR(100)
                                )
	                            RETURNS VARCHAR(200)
	                            AS
	                            BEGIN
		                            DECLARE @sStateName VARCHAR(200); 	 
		                            IF Exists(Select TIN From vmCore_State Where TIN = @iState)  
			                            BEGIN
				                            SELECT @sStateName = CASE WHEN (@iState = 97) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + sName))
					                            WHEN (@iState = 22) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''CHA'',''CHHA''))) 
					                            WHEN (@iState = 31) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''SHAD'',''SHD''))) 
					                            WHEN (@iState = 33) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''NADU'','' NADU''))) 
					                            WHEN (@iState = 35) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,'' AND '','' & '')))
					                            WHEN (@iState <= 9) THEN dbo.fGST_ProperCase(( ''0'' + CAST(TIN as varchar(10)) + ''-'' + sName))
					                            ELSE dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + sName)) END From vmCore_State WHERE TIN = @iState 
			                            END
		                            ELSE  
			                            BEGIN  
				                            SELECT @sStateName = ''''
			                            END  

		                            RETURN @sStateName;  
	                            END'
                            EXEC(@SQLString)
                            END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // If no state has that iMasterId, this returns NULL. If more than one row matches,
                // the scalar subquery raises an error.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                                IF  NOT EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetStateTinByMasterId')
                                BEGIN
                                Set @SQLString = 'CREATE FUNCTION [dbo].[fGST_GetStateTinByMasterId]
	                                (
		                                @iMasterId int
	                                )
	                                RETURNS int
                                     AS  
                                     BEGIN  
                                          DECLARE @iTIN int;  
										  set @iTIN = (Select TIN From vmCore_State Where iMasterId = @iMasterId)                              
                                          RETURN @iTIN;    
                                     END'
                                EXEC(@SQLString)
                                END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // Runs only when fGST_GetPOS exists, which the previous script ensures. The body
                // it writes matches the one created above.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetPOS')
                            BEGIN
                            Set @SQLString = 'ALTER FUNCTION [dbo].[fGST_GetPOS]
	                            (
	                                    @iState VARCHAR(100)
                                )
	                            RETURNS VARCHAR(200)
	                            AS
	                            BEGIN
		                            DECLARE @sStateName VARCHAR(200); 	 
		                            IF Exists(Select TIN From vmCore_State Where TIN = @iState)  
			                            BEGIN
				                            SELECT @sStateName = CASE WHEN (@iState = 97) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + sName))
					                            WHEN (@iState = 22) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''CHA'',''CHHA''))) 
					                            WHEN (@iState = 31) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''SHAD'',''SHD''))) 
					                            WHEN (@iState = 33) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''NADU'','' NADU'')))
					                            WHEN (@iState = 35) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,'' AND '','' & '')))
					                            WHEN (@iState <= 9) THEN dbo.fGST_ProperCase(( ''0'' + CAST(TIN as varchar(10)) + ''-'' + sName))
					                            ELSE dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + sName)) END From vmCore_State WHERE TIN = @iState 
			                            END
		                            ELSE  
			                            BEGIN  
				                            SELECT @sStateName = ''''
			                            END  

		                            RETURN @sStateName;  
	                            END'
                            EXEC(@SQLString)
                            END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // Guarded by the existence of fGST_GetPOS rather than by any table check. The
                // update runs on every call, but after the first run no rows with TIN 98 remain,
                // so it changes nothing. The final fGST_GetPOS body still has its own branch for
                // TIN 97.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetPOS')
                            BEGIN
                            Set @SQLString = 'UPDATE vmCore_State set TIN=97 where TIN=98'
                            EXEC(@SQLString)
                            END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // This body is the one left in place. It drops the TIN 33 replacement branch and
                // adds a TIN 26 branch that returns fixed text without proper-casing. After
                // formatting, two lower-cased spellings are forced to '33-Tamil Nadu'. For
                // example, the name 'TAMILNADU' becomes '33-Tamilnadu', which matches
                // '33-tamilnadu' and is replaced.
                sSQl = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF EXISTS(SELECT 1 FROM sys.objects WHERE type = 'FN' AND name = 'fGST_GetPOS')
                            BEGIN
                            Set @SQLString = 'ALTER FUNCTION [dbo].[fGST_GetPOS]
	                            (
	                                @iState VARCHAR(100)
                                )
	                            RETURNS VARCHAR(200)
	                            AS
	                            BEGIN
		                            DECLARE @sStateName VARCHAR(200); 	 
		                            IF Exists(Select TIN From vmCore_State Where TIN = @iState)  
			                            BEGIN
				                            SELECT @sStateName = CASE WHEN (@iState = 97) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + sName))
					                            WHEN (@iState = 22) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''CHA'',''CHHA''))) 
					                            WHEN (@iState = 31) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,''SHAD'',''SHD''))) 					                            
					                            WHEN (@iState = 35) THEN dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + Replace(sName,'' AND '','' & '')))
                                                WHEN (@iState = 26) THEN (CAST(TIN as varchar(10)) + ''-Dadra & Nagar Haveli & Daman & Diu '')
					                            WHEN (@iState <= 9) THEN dbo.fGST_ProperCase(( ''0'' + CAST(TIN as varchar(10)) + ''-'' + sName))
					                            ELSE dbo.fGST_ProperCase((CAST(TIN as varchar(10)) + ''-'' + sName)) END From vmCore_State WHERE TIN = @iState 
			                            END
		                            ELSE  
			                            BEGIN  
				                            SELECT @sStateName = ''''
			                            END  

                                    IF (LOWER(@sStateName) = ''33-tamil  nadu'' OR LOWER(@sStateName) = ''33-tamilnadu'')
							        BEGIN								
								     SET @sStateName = ''33-Tamil Nadu''
							        END

		                            RETURN @sStateName;  
	                            END'
                            EXEC(@SQLString)
                            END";
                iRes = objBLReg.GetExecute(sSQl, ref sError, iCompId);

                // This line is reached only when no step threw an exception. The integer returned
                // by each GetExecute call is not checked here.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] : Functions Created.");
            }
            catch (Exception ex)
            {
                // Statements after the one that threw are skipped, so later functions may not be
                // created on this call. A later call retries them, because of the existence
                // checks.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] FunctionsCreation : " + ex.Message);
                sError = ex.Message;
            }

            // The result is always an empty string. Error text is written to the sError field, not
            // returned.
            return "";
        }

    }

}
