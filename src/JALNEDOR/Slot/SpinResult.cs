using LitJson;
using System;
using System.Collections.Generic;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Spin 통신에한 응답으로 받은 정보와 연출에 필요한 게임 정보를 잠시 보관해두는 객체.
    /// </summary>
    public struct SpinResult
    {
        /// <summary>회차. (주의. 사무국과 서버 간의 정의가 다름.)</summary>
        public int kind;

        /// <summary>현재 시간. (Unix Epoch Time. 단위 ms; 1/1000초.)</summary>
        public ulong ts;

        /// <summary>게임 그리드에 나열될 심볼 번호들.</summary>
        public List<List<int>> symbols;

        /// <summary>서버 버전.</summary>
        public string version;

        /// <summary>PROGRESSIVE JACKPOT 오른쪽 아래에 있는 변동 숫자.</summary>
        public List<ulong> progs;

        /// <summary>FreeGame 세션 진입 1회차 여부. (1: 진입, 0: Else.)</summary>
        public int freeGame;

        /// <summary>FreeSpin 진입 종류.</summary>
        public int freeKind;

        /// <summary>FreeSpin 횟수.</summary>
        public int freeSpin;

        /// <summary>진행중인 FreeSpin 횟수.</summary>
        public int freeIndex;

        /// <summary>Respin 트리거 유무.</summary>
        public int respin;

        /// <summary>메인게임 5KIND성립유무.</summary>
        public int fiveKind;

        /// <summary>Jackpot 정보.</summary>
        public int jackpot;

        /// <summary>총 Payline 결과 합.</summary>
        public ulong totalEarnCoin;

        /// <summary>JACKPOT 보상 금액.</summary>
        public ulong totalJackpotCoin;

        /// <summary>총 Payline 결과 합.</summary>
        public ulong totalWinCoin;

        /// <summary>PaylineHitInfo 중 line 값이 -1이 아닌 것들의 pay 값 합.</summary>
        public ulong totalWinCoinExceptNotExistLine;

        /// <summary>총 Payline 원본 결과 합. (페이 테이블 기준 승점.)</summary>
        public ulong totalOriWinCoin;

        /// <summary>PaylineHitInfo 중 line 값이 -1이 아닌 것들의 original pay 값 합.</summary>
        public ulong totalOriWinCoinExceptNotExistLine;

        /// <summary>라인 당 당첨 정보.</summary>
        public List<PaylineHitInfo> paylineHitDataList;

        /// <summary>릴 당 히트된 인덱스 목록.</summary>
        public List<List<int>> hitReelIndexList;

        /// <summary>릴 당 히트된 인덱스 목록.</summary>
        public List<List<int>> hitReelIndexListExceptNotExistLine;

        /// <summary>extras 데이터.</summary>
        public List<long> extras;

        /// <summary>역사 API로 조회할 때 보여줄 결과 텍스트 표시 용도. (3택: win물기 1, 잭팟 2, 기타 3)</summary>
        public string earn;

        /// <summary>보상 금액 표시 용도.</summary>
        public ulong coin;

        /// <summary>이 데이터를 만들게 한 JsonData.</summary>
        public JsonData json;

        /// <summary>
        /// 다른 SpinResult가 갖고 있는 식별 값과 모두 같은지 확인합니다.
        /// </summary>
        public static bool operator ==(SpinResult x, SpinResult y)
        {
            // Equality compares only ts, so two results with the same timestamp are treated as
            // equal.
            return x.ts == y.ts;
        }

        /// <summary>
        /// 다른 SpinResult가 갖고 있는 식별 값과 모두 다른지 확인합니다.
        /// </summary>
        public static bool operator !=(SpinResult x, SpinResult y)
        {
            return x.ts != y.ts;
        }

        /// <summary>
        /// null과 유사한 체크를 한다.
        /// </summary>
        public bool IsNull()
        {
            // A default struct has ts 0 and counts as empty; any real server reply needs a
            // non-zero ts.
            return ts == 0;
        }
    }

    /// <summary>
    /// SpinResult 객체의 Equals 연산자 규칙을 따르는 클래스. (nullable 타입을 사용하기 위해서 IEquatable 인터페이스를 구현하면 안 된다.)
    /// </summary>
    public class SpinResultComparer : IEqualityComparer<SpinResult>
    {
        /// <summary>
        /// 두 SpinResult가 서로 같은지 비교한다.
        /// </summary>
        public bool Equals(SpinResult x, SpinResult y)
        {
            return x.ts == y.ts;
        }
        
        /// <summary>
        /// 주어진 SpinResult의 해시 코드를 반환한다.
        /// </summary>
        public int GetHashCode(SpinResult obj)
        {
            // Combines kind with the low 32 bits of ts. Equal results share a ts, but the hash
            // also uses kind, so equal results with a different kind may hash apart.
            return obj.kind ^ ((int) obj.ts);
        }
    }
}
